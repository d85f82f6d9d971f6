// Job B1: the shops for coins, cash and lives, on the map and in the level, against the server stand-in in-process. The billing
// stand-in answers unpaid; a test that pays the next purchase sees it verified by the server, credited and consumed.
using System;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShopTests : GameTest
{
	const string Device = "shop-device";
	/// <summary>
	/// A slot's SKU is this prefix plus a number: coins slot i is i, cash slot i is 5 + i, life
	/// slot i is 10 + i, so cash slot 3 is "8".
	/// </summary>
	const string Sku = "com.solitaireatlantis.package.";

	public ShopTests() : base(Device) {}

	// A new player in level 1 (with the facebook_id given, a Facebook player), out of deck cards and of cash: the end offer's Buy
	// opens the cash shop.
	GameServer.Player CashShopOverTheEndOffer(string facebook_id)
	{
		// The Facebook user id is set before the start, so the Facebook button logs in as that id;
		// null means a guest.
		FacebookAndroid.userId = facebook_id;
		StartGame();
		EngineHost.Click(facebook_id == null ? "GuestButton" : "FbRegisterButton");
		for (int i = 0; i < 600 && Application.loadedLevelName != "LevelScene"; i++) EngineHost.Frame();
		EngineHost.Wait(1f);
		EngineHost.Click("tutorial/Play");
		EngineHost.Wait(1f);
		EngineHost.Click("task_panel/Play");
		EngineHost.Wait(3f);
		Deck deck = UnityEngine.Object.FindObjectOfType<Deck>();
		// Clicks the selected deck card, with a second's wait each time, until the index falls
		// below 0 and the deck is empty.
		while (deck._selected_card_id >= 0)
		{
			EngineHost.Click(EngineHost.Path(deck._cards[deck._selected_card_id].gameObject));
			EngineHost.Wait(1f);
		}
		EngineHost.Click("Game/EndLevel");
		EngineHost.Wait(1f);
		// Only the client's cash is set to 0, so the end offer's Buy cannot pay and opens the cash
		// shop, while the server's cash is left as it was.
		PlayerModel.Instance.player.cash = 0;
		EngineHost.Click("end_booster/Buy");
		EngineHost.Wait(1f);
		Assert.True(Shown("end_booster"));
		Assert.True(Shown("cash"));
		// The server keys a Facebook player by his id and a guest by the device id.
		return _server.Players[facebook_id ?? Device];
	}

	// Selects the shop's slot and buys it; the purchase that the game consumed, if any.
	static GooglePurchase Buy(string shop, int slot, bool paid)
	{
		GooglePurchase consumed = null;
		Action<GooglePurchase> record = p => consumed = p;
		// The handler is added before the click and removed in finally, and payNextPurchase is
		// reset there too, so later purchases answer unpaid and record nothing.
		GoogleIABManager.consumePurchaseSucceededEvent += record;
		GoogleIAB.payNextPurchase = paid;
		try
		{
			EngineHost.Click(shop + "/Slot" + slot);
			EngineHost.Click(shop + "/Buy");
			EngineHost.Wait(2f);
		}
		finally
		{
			GoogleIAB.payNextPurchase = false;
			GoogleIABManager.consumePurchaseSucceededEvent -= record;
		}
		// Stays null when no consume event fires during the purchase.
		return consumed;
	}

	[Fact]
	public void TheCoinsShopOnTheHudSellsAPaidPackageVerifiedForTheGuestThenCreditedAndConsumed()
	{
		GameServer.Player player = PlayerOnMap(p => {});
		StringWriter log = new StringWriter();
		// The log is attached after setup, so it holds only the requests the purchase makes.
		_server.Log = log;
		int coins = player.Coins;

		EngineHost.Click("HUD/Coins");
		EngineHost.Wait(1f);
		// Slot 5 shows 8000, the amount the credit check adds.
		Assert.Contains("coins/Slot5/Info \"8000\"", Screen());
		GooglePurchase purchase = Buy("coins", 5, true);

		Assert.Equal(Sku + "5", purchase.productId);
		// A guest's purchase is verified at verifyAndroidMobilePayments; a Facebook player's goes
		// to verifyAndroidPayments.
		Assert.Contains("POST /api/verifyAndroidMobilePayments/format/xml -> 200", log.ToString());
		Assert.Equal(new[] { purchase.orderId }, player.Purchases);
		Assert.Equal(coins + 8000, player.Coins);
		Assert.Equal(player.Coins, PlayerModel.Instance.player.coins);
		Assert.Contains("HUD/Coins \"" + player.Coins + "\"", Screen());
		Assert.False(Shown("Pop ups panel/coins"));
		Assert.False(Shown("Pop ups panel/Waiting"));
	}

	[Fact]
	public void TheLifeShopWithNoLivesSellsARefillThenTheLivesComeFromTheServer()
	{
		GameServer.Player player = PlayerOnMap(p => { p.Lives = 0; p.LivesTime = _server.State.Now; });

		EngineHost.Click("Levels/level#2");
		EngineHost.Wait(1f);
		Assert.True(Shown("Pop ups panel/life"));
		StringWriter log = new StringWriter();
		_server.Log = log;
		GooglePurchase purchase = Buy("life", 4, true);

		// Life slot 4 is SKU 10 + 4 = 14.
		Assert.Equal(Sku + "14", purchase.productId);
		// After the refill the lives are fetched again through LiveService.getLives on the
		// gateway.
		Assert.Contains("POST /gateway.php LiveService.getLives -> 200", log.ToString());
		Assert.Equal(new[] { purchase.orderId }, player.Purchases);
		// The refill fills every slot: the client's lives equal the server's LifeSlots.
		Assert.Equal(player.LifeSlots, PlayerModel.Instance.player.lives);
		Assert.Contains("HUD/Lives \"" + player.LifeSlots + "\"", Screen());
		Assert.False(Shown("Pop ups panel/life"));
		Assert.Equal("MapScene", EngineHost.LoadedScene);
	}

	[Fact]
	public void TheCashShopOverTheEndOfferSellsAFacebookPlayerAPaidPackageVerifiedWithHisToken()
	{
		GameServer.Player player = CashShopOverTheEndOffer("fb-shop");
		StringWriter log = new StringWriter();
		_server.Log = log;
		int cash = player.Cash;

		GooglePurchase purchase = Buy("cash", 3, true);

		// Cash slot 3 is SKU 5 + 3 = 8 and sells 60 cash; the client shows exactly 60 because its
		// cash was set to 0 first.
		Assert.Equal(Sku + "8", purchase.productId);
		Assert.Contains("POST /api/verifyAndroidPayments/format/xml -> 200", log.ToString());
		Assert.Equal(new[] { purchase.orderId }, player.Purchases);
		Assert.Equal(cash + 60, player.Cash);
		Assert.Equal(60, PlayerModel.Instance.player.cash);
		Assert.False(Shown("cash"));
		// Closing the cash shop after the purchase leaves the end offer shown beneath it.
		Assert.True(Shown("end_booster"));
	}

	[Fact]
	public void AnUnpaidPurchaseCreditsNothingAndShowsTheConnectionProblemThenClosingTheShopResumesTheLevel()
	{
		GameServer.Player player = CashShopOverTheEndOffer(null);
		int cash = player.Cash;

		// An unpaid purchase is never consumed, so Buy returns null.
		Assert.Null(Buy("cash", 1, false));

		Assert.True(Shown("connection_problem"));
		// In the level the pop-ups sit under "Pop Ups Controller", while on the map they sit under
		// "Pop ups panel".
		Assert.False(Shown("Pop Ups Controller/Waiting"));
		Assert.Equal(cash, player.Cash);
		Assert.Empty(player.Purchases);
		Assert.Equal(0, PlayerModel.Instance.player.cash);

		EngineHost.Click("cash/Close");
		Assert.False(Shown("cash"));
		// Closing the cash shop unpauses the level.
		Assert.False(LevelModel.Instance.is_paused);
	}

	[Fact]
	public void ARefusedVerificationCreditsNothingAndLeavesThePurchaseUnconsumed()
	{
		GameServer.Player player = PlayerOnMap(p => {});
		int cash = player.Cash;
		EngineHost.Click("HUD/Cash");
		EngineHost.Wait(1f);
		_server.Rest.Secret = "another secret";   // the game's hash no longer matches: "wrong hash"

		Assert.Null(Buy("cash", 2, true));

		Assert.True(Shown("Pop ups panel/connection_problem"));
		Assert.False(Shown("Pop ups panel/Waiting"));
		Assert.Equal(cash, player.Cash);
		Assert.Empty(player.Purchases);
		Assert.Equal(cash, PlayerModel.Instance.player.cash);
		Assert.Contains(GoogleIAB.ownedPurchases, p => p.productId == Sku + "7");
		GoogleIAB.consumeProduct(Sku + "7");
	}

	[Fact]
	public void EachSlotSellsItsPackageAtItsStorePrice()
	{
		// Prices "$k.99" are set for SKUs 1 to 14 before the shops open and removed in finally;
		// the screen read afterwards still shows them.
		for (int k = 1; k <= 14; k++) GoogleIAB.prices[Sku + k] = "$" + k + ".99";
		try
		{
			PlayerOnMap(p => {});
			EngineHost.Click("HUD/Coins");
			EngineHost.Click("HUD/Cash");
			EngineHost.Click("HUD/Lives");
			EngineHost.Wait(1f);
		}
		finally
		{
			for (int k = 1; k <= 14; k++) GoogleIAB.prices.Remove(Sku + k);
		}

		string screen = Screen();
		string[] coins = { "200", "500", "1200", "3000", "8000" };
		string[] cash = { "10", "25", "60", "150", "400" };
		for (int i = 1; i <= 5; i++)
		{
			// For slot i, coins cost $i.99 and cash costs $(5 + i).99, so cash slot 3 shows $8.99.
			Assert.Contains("coins/Slot" + i + "/Info \"" + coins[i - 1] + "\"", screen);
			Assert.Contains("coins/Slot" + i + "/Price \"$" + i + ".99\"", screen);
			Assert.Contains("cash/Slot" + i + "/Info \"" + cash[i - 1] + "\"", screen);
			Assert.Contains("cash/Slot" + i + "/Price \"$" + (5 + i) + ".99\"", screen);
		}
		// Life slot i costs $(10 + i).99.
		for (int i = 1; i <= 4; i++) Assert.Contains("life/Slot" + i + "/Price \"$" + (10 + i) + ".99\"", screen);
		Assert.Contains("life/Slot3/Info \"" + TextUtil.Instance.GetText("info_additionalSlot") + "\"", screen);
	}

	[Fact]
	public void TheLifeShopDisablesTheExtraSlotWhenSlotsAreFullAndTheRefillWhenLivesAreFull()
	{
		// With 8 slots and 4 lives, slot 3 (the extra slot) is disabled, and slot 4 (the refill)
		// is enabled and checked.
		PlayerOnMap(p => { p.LifeSlots = 8; p.Lives = 4; p.LivesTime = _server.State.Now; });
		EngineHost.Click("HUD/Lives");
		EngineHost.Wait(1f);
		Assert.False(LifeSlot(3).isEnabled);
		Assert.True(LifeSlot(4).isEnabled);
		Assert.True(LifeSlot(4).GetComponent<UICheckbox>().isChecked);

		// With 5 slots and 5 lives the reverse holds: slot 3 is enabled and checked, and slot 4 is
		// disabled.
		PlayerOnMap(p => { p.LifeSlots = 5; p.Lives = 5; p.LivesTime = _server.State.Now; });
		EngineHost.Click("HUD/Lives");
		EngineHost.Wait(1f);
		Assert.True(LifeSlot(3).isEnabled);
		Assert.False(LifeSlot(4).isEnabled);
		Assert.True(LifeSlot(3).GetComponent<UICheckbox>().isChecked);
	}

	[Fact]
	public void ClosingTheLifeShopWithNoLivesLoadsThePromotion()
	{
		PlayerOnMap(p => { p.Lives = 0; p.LivesTime = _server.State.Now; });
		EngineHost.Click("Levels/level#2");
		EngineHost.Wait(1f);
		EngineHost.Click("life/Close");
		// Closing the life shop with no lives loads "PromoNoLives" at once.
		Assert.Equal("PromoNoLives", EngineHost.LoadedScene);
	}

	static BuyLifeSlot LifeSlot(int n)
	{
		return EngineHost.FindTarget("life/Slot" + n).GetComponent<BuyLifeSlot>();
	}
}
