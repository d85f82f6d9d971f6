// Jobs P1 and P2: the pre-level pop-up from the map into the level, and the permanent booster, against the server stand-in in-process.
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PreLevelTests : GameTest
{
	/// <summary>
	/// PlayerOnMap keys the server's player record by this device id.
	/// </summary>
	const string Device = "prelevel-device";
	/// <summary>
	/// Prefix of the pre-level pop-up's paths, both in the screen text and as click targets.
	/// </summary>
	const string PreLevel = "pre_level_puzzle_tablet";

	public PreLevelTests() : base(Device) {}

	[Fact]
	public void ChosenAndBoughtBoostersGoIntoTheLevel()
	{
		// The guest owns one extra joker before the map loads, so Booster2 shows "x1" and the
		// joker already fills Slot1.
		GameServer.Player player = PlayerOnMap(p => p.Items[AppConfig.BOOST_EXTRA_JOKER] = 1);
		int coins = player.Coins;

		EngineHost.Click("Levels/level#2");
		EngineHost.Wait(1f);
		string screen = Screen();
		Assert.Contains(PreLevel + "/Title \"Level 2\"", screen);
		Assert.Contains(PreLevel + "/Booster1/Price \"50\"", screen);
		Assert.Contains(PreLevel + "/Booster2/Quantity \"x1\"", screen);
		Assert.Contains(PreLevel + "/Slot1/Icon [pre_level_joker]", screen);

		// Holding shows the price tip without buying; the click that follows spends the 50 coins.
		EngineHost.Hold(PreLevel + "/Booster1");
		Assert.Contains("Booster1/tip_price(Clone)/Title \"+5 Cards\"", Screen());
		EngineHost.Click(PreLevel + "/Booster1");
		EngineHost.Wait(1f);
		// The server's record loses the 50 coins, and the HUD shows the same number.
		Assert.Equal(coins - 50, player.Coins);
		Assert.Contains("HUD/Coins \"" + player.Coins + "\"", Screen());
		Assert.Contains(PreLevel + "/Slot2/Icon [pre_level_add_5_cards]", Screen());

		EngineHost.Click(PreLevel + "/Play");
		// Frames run until the level scene loads, for at most 300 frames.
		for (int i = 0; i < 300 && Application.loadedLevelName != "LevelScene"; i++) EngineHost.Frame();
		EngineHost.Wait(3f);
		// Starting the level uses up both boosters on the server: the owned joker and the bought
		// cards both drop to 0.
		Assert.Equal(0, player.Items[AppConfig.BOOST_EXTRA_JOKER]);
		Assert.Equal(0, player.Items[AppConfig.BOOST_EXTRA_CARDS]);
		Deck deck = UnityEngine.Object.FindObjectOfType<Deck>();
		// The deck's selected index plus one is checked against 20 + 5 - 1 = 24, a count that
		// includes the five cards of the bought booster.
		Assert.Equal(20 + 5 - 1, deck._selected_card_id + 1);
		Assert.Equal(2, deck._joker_container_cs.available_jokers);
	}

	[Fact]
	public void WithTooFewCoinsTheCoinsShopOpensAndAChosenBoosterCanBeLeftOut()
	{
		// 10 coins is below Booster1's price of 50.
		GameServer.Player player = PlayerOnMap(p => { p.Coins = 10; p.Items[AppConfig.BOOST_EXTRA_JOKER] = 1; });

		EngineHost.Click("Levels/level#2");
		// With too few coins the click opens the coins shop instead of buying, and the coins stay
		// at 10.
		EngineHost.Click(PreLevel + "/Booster1");
		Assert.True(Shown("Pop ups panel/coins"));
		Assert.Equal(10, player.Coins);

		// A second click on Booster2 takes the chosen joker back out of Slot1.
		EngineHost.Click(PreLevel + "/Booster2");
		Assert.DoesNotContain(PreLevel + "/Slot1/Icon [pre_level_joker]", Screen());
		EngineHost.Click(PreLevel + "/Play");
		for (int i = 0; i < 300 && Application.loadedLevelName != "LevelScene"; i++) EngineHost.Frame();
		// Nothing goes into the level, and the joker stays owned on the server.
		Assert.Empty(LevelModel.Instance.prelevel_boosters);
		Assert.Equal(1, player.Items[AppConfig.BOOST_EXTRA_JOKER]);
	}

	[Fact]
	public void LevelFiveShowsTheBoosterTutorialAndItsBoosterIsFree()
	{
		// The guest owns area 2 and has reached level 5.
		GameServer.Player player = PlayerOnMap(p => { p.AreasOwned.Add(2); p.MaxLevel = 5; });
		int coins = player.Coins;

		// The pop-up is opened directly, with the level model set first; levels_library counts
		// from 0, so entry 4 is level 5.
		LevelModel.Instance.current_level = 5;
		LevelModel.Instance.level = AppModel.Instance.levels_library[4];
		GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().ShowPanel(PreLevel);
		EngineHost.Wait(2f);
		string screen = Screen();
		Assert.Contains(PreLevel + "/Tutorial/Circle [tutorial_circle]", screen);
		Assert.Contains(PreLevel + "/Tutorial/Arrow [tutorial_arrow]", screen);
		Assert.Contains(PreLevel + "/Tutorial/Text/Title \"Wild Card\"", screen);

		// Clicking the tutorial's circle puts the wild booster into Slot1 and spends no coins.
		EngineHost.Click(PreLevel + "/Tutorial/Circle");
		EngineHost.Wait(1f);
		Assert.Contains(PreLevel + "/Slot1/Icon [pre_level_wild]", Screen());
		Assert.Equal(coins, player.Coins);
	}

	[Fact]
	public void APermanentBoosterIsBoughtWithCashOrOpensTheCashShop()
	{
		GameServer.Player player = PlayerOnMap(p => { p.LastBonusDay--; p.Cash = 50; });
		// The expected cash comes from the item's price in the items library, not from a fixed
		// number.
		ItemVO item = AppModel.Instance.items_library[AppConfig.Instance.BOOSTER_COINS];

		EngineHost.Click("DoubleBonus/Buy");
		string screen = Screen();
		Assert.Contains("permanent_booster/Name \"Double Bonus\"", screen);
		Assert.Contains("permanent_booster/Price \"" + item.price + "\"", screen);
		EngineHost.Click("permanent_booster/Buy");
		EngineHost.Wait(1f);
		// The server's record and the client's model must both show the cash left after the price.
		Assert.Equal(50 - item.price, player.Cash);
		Assert.Equal(1, player.Items[item.name]);
		Assert.Equal(50 - item.price, PlayerModel.Instance.player.cash);
		Assert.False(Shown("Pop ups panel/permanent_booster"));

		// The cash is not set again, so this second purchase starts from what the first one left.
		PlayerOnMap(p => p.LastBonusDay--);
		// The panel is opened for the undo booster by naming the panel and the item id in the
		// event.
		GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().ShowPanel(new ClickSenderEvent { panel_id = "permanent_booster", id = AppConfig.BOOST_UNDO });
		EngineHost.Click("permanent_booster/Buy");
		// The cash shop opens, and the permanent booster panel stays shown with it.
		Assert.True(Shown("Pop ups panel/cash"));
		Assert.True(Shown("Pop ups panel/permanent_booster"));
	}
}
