// Jobs L2 and L3 of LevelScene: obstacles and their cures, the joker, wild cards and the HUD's helpers, on the server stand-in's levels.
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ObstacleTests : GameTest
{
	const string Device = "obstacle-device";
	/// <summary>
	/// Server record of the level just started; reassigned by every StartLevel call.
	/// </summary>
	GameServer.Player _player;

	public ObstacleTests() : base(Device) {}


	/// <summary>
	/// Indexes into the table's _cards; the fixed indices below follow each level's layout.
	/// </summary>
	static Card TableCard(int index) { return UnityEngine.Object.FindObjectOfType<TableCardsContainer>()._cards[index]; }

	/// <summary>
	/// The card's path, used to find its lines in Screen().
	/// </summary>
	static string Look(int index) { return EngineHost.Path(TableCard(index).gameObject); }

	/// <summary>
	/// Puts the card on the open slot and waits 3 seconds.
	/// </summary>
	static void Play(Card card) { PlayOn(Deck().slot_1, card, 3f); }

	[Fact]
	public void EachCureCardFreesTheCardsItCures()
	{
		// Each StartLevel begins a fresh level, so each obstacle kind is checked on its own
		// layout.
		_player = StartLevel(2);
		Assert.Contains(Look(2) + "/Wax [wax]", Screen());
		Assert.Contains(Look(4) + "/WaxCure [waxcure]", Screen());
		Play(TableCard(4));
		Assert.DoesNotContain(Look(2) + "/Wax", Screen());

		_player = StartLevel(3);
		Assert.Contains(Look(3) + "/Ice [ice]", Screen());
		Play(TableCard(6));
		Assert.DoesNotContain(Look(3) + "/Ice", Screen());
		// With no ice left, the HUD cure button is greyed.
		Assert.Contains("HUD/Cure1 [booster_icon_cure_all_frozen] (grey)", Screen());

		_player = StartLevel(5);
		Assert.Contains(Look(2) + "/Sand [sand]", Screen());
		Play(TableCard(7));
		Assert.DoesNotContain(Look(2) + "/Sand", Screen());
		Assert.Contains("HUD/Cure1 [booster_icon_cure_all_sand] (grey)", Screen());

		_player = StartLevel(6);
		Assert.Contains(Look(3) + "/Infected [infected]", Screen());
		UnityEngine.Object.FindObjectOfType<PopUpsControllerGame>().Audio_Source = null;
		string face = TableCard(8).getFace();
		Play(TableCard(8));
		Assert.DoesNotContain(Look(3) + "/Infected", Screen());
		// Playing the infected card's cure leaves that card's face on the slot.
		Assert.Equal(face, Deck().slot_1.OpenCardFace());
	}

	[Fact]
	public void TheCureButtonCuresForCashAndIsGreyedWithNothingToCure()
	{
		_player = StartLevel(5);
		int cash = _player.Cash;
		Assert.Contains("HUD/Cure1 [booster_icon_cure_all_sand]", Screen());
		EngineHost.Click("HUD/Cure1");
		EngineHost.Wait(3f);
		Assert.DoesNotContain(Look(2) + "/Sand", Screen());
		// The button charges BOOST_CURE_ALL_SAND's price once.
		Assert.Equal(cash - AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].price, _player.Cash);
		Assert.Contains("HUD/Cure1 [booster_icon_cure_all_sand] (grey)", Screen());
		EngineHost.Click("HUD/Cure1");
		EngineHost.Wait(1f);
		// A second click with nothing to cure charges nothing more.
		Assert.Equal(cash - AppModel.Instance.items_library[AppConfig.BOOST_CURE_ALL_SAND].price, _player.Cash);
	}

	[Fact]
	public void ACobwebCardIsPlayedTwiceAndWoodComesWithDraws()
	{
		_player = StartLevel(7);
		Assert.Contains(Look(1) + "/Cobweb [cobweb]", Screen());
		Play(TableCard(6));
		Play(TableCard(5));
		Card cobweb = TableCard(1);
		// The first play only strips the cobweb; the card is killed on the second.
		Play(cobweb);
		Assert.False(cobweb.killed);
		Assert.DoesNotContain(Look(1) + "/Cobweb", Screen());
		Play(cobweb);
		Assert.True(cobweb.killed);

		_player = StartLevel(8);
		Assert.Contains(Look(0) + "/Wood [wood_2]", Screen());
		Play(TableCard(8));
		// Playing a card takes wood from 2 to 1, and a deck draw brings it back to 2.
		Assert.Contains(Look(0) + "/Wood [wood_1]", Screen());
		Deck deck = Deck();
		EngineHost.Click(EngineHost.Path(deck._cards[deck._selected_card_id].gameObject));
		Assert.Contains(Look(0) + "/Wood [wood_2]", Screen());
	}

	[Fact]
	public void ACobwebCardPlayedWithTheDeckOutAndOneOpenCardIsUndone()
	{
		_player = StartLevel(7);
		Deck deck = Deck();
		// Setting the second strength to the deck size makes the removing call empty the deck,
		// leaving the top index at -1.
		LevelModel.Instance.level.i_b_strength = new int[] { 2, deck._selected_card_id + 1 };
		deck.IBAddRemoveCards(Vector3.zero, false);
		EngineHost.Wait(2f);
		Assert.Equal(-1, deck._selected_card_id);
		Play(TableCard(5));
		EngineHost.Click("HUD/Elf");
		EngineHost.Click(Look(6));
		EngineHost.Wait(2f);
		Card cobweb = TableCard(1);
		Play(cobweb);
		Assert.False(cobweb.killed);
		Assert.DoesNotContain(Look(1) + "/Cobweb", Screen());
		EngineHost.Click("Game/Undo");
		EngineHost.Wait(1f);
		// Undo brings back only the cobweb of the last move; card 5, played earlier, stays killed.
		Assert.Contains(Look(1) + "/Cobweb [cobweb]", Screen());
		Assert.True(TableCard(5).killed);
	}

	[Fact]
	public void UndoPutsACollectedWildCardBackOnTheTable()
	{
		_player = StartLevel(7);
		Play(TableCard(4));
		Card wild = TableCard(5);
		Vector3 place = wild.transform.localPosition;
		Play(wild);
		// Collecting the wild card activates card 0; undo must reverse that, the card's place and
		// the HUD entry.
		Assert.True(TableCard(0).activated);
		Assert.Contains("HUD/WildCards/card(Clone)", Screen());
		EngineHost.Click("Game/Undo");
		EngineHost.Wait(1f);
		Assert.False(wild.killed);
		Assert.Equal(place, wild.transform.localPosition);
		Assert.True(Shown(Look(5)));
		Assert.False(TableCard(0).activated);
		Assert.DoesNotContain("HUD/WildCards/card(Clone)", Screen());
	}

	[Fact]
	public void TheJokerAndAWildCardArePlayedOnTheSlot()
	{
		_player = StartLevel(7);
		EngineHost.Wait(2f);
		// The first joker comes from stock and sets the slot to JOKER; the second is bought at
		// BOOST_DECK_JOKER's price.
		Assert.Contains("Jokers/Quantity/Label \"x1\"", Screen());
		EngineHost.Click("Jokers/JokerButton");
		EngineHost.Wait(2f);
		Assert.Equal(CardOperations.JOKER, Deck().slot_1.OpenCardFace());
		Assert.Contains("Jokers/Quantity/Label \"x0\"", Screen());
		int cash = _player.Cash;
		EngineHost.Click("Jokers/JokerButton");
		EngineHost.Wait(2f);
		Assert.Equal(cash - AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER].price, _player.Cash);

		string face = TableCard(5).getFace();
		Play(TableCard(5));
		Assert.Contains("HUD/WildCards/card(Clone)/Face [" + face + "]", Screen());
		EngineHost.Click("HUD/WildCards");
		EngineHost.Wait(1f);
		// In the wild cards panel a card is numbered by IntForFace of its face.
		string wild = "wild_cards/Cards/card(Clone)#" + (new CardOperations().IntForFace(face));
		Assert.Contains(wild + "/Face [" + face + "]\n", Screen());
		EngineHost.Click(wild);
		EngineHost.Wait(2f);
		Assert.False(Shown("wild_cards"));
		Assert.Equal(face, Deck().slot_1.OpenCardFace());
	}

	[Fact]
	public void TheHudHelpersChangeTheOpenCardShowStrikeAndRemoveCards()
	{
		_player = StartLevel(2);
		// One wizard is given both on the server and in the client's item library, so using it
		// costs no cash.
		_player.Items[AppConfig.BOOST_WIZARD] = 1;
		AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity = 1;
		TableWithCards table = UnityEngine.Object.FindObjectOfType<TableWithCards>();
		int cash = _player.Cash;

		EngineHost.Click("HUD/Wizard");
		EngineHost.Wait(1f);
		int best = 0;
		// Counts matches for each of the 13 card values; the wizard must leave an open face with
		// the most matches, e.g. 3 if no value matches more.
		for (int i = 0; i < 13; i++) best = Math.Max(best, table.MatchingCards(AppConfig.Instance.CardValue(i)).Count);
		Assert.Equal(best, table.MatchingCards(Deck().slot_1.OpenCardFace()).Count);
		Assert.Contains("HUD/Wizard/Quantity/Label \"x0\"", Screen());
		Assert.Equal(0, _player.Items[AppConfig.BOOST_WIZARD]);

		EngineHost.Click("HUD/Goblin");
		EngineHost.Wait(1f);
		Assert.Contains(Look(0) + "/Face [", Screen());
		Assert.Equal(cash - AppModel.Instance.items_library[AppConfig.BOOST_GOBLIN].price, _player.Cash);

		int left = UnityEngine.Object.FindObjectOfType<TableCardsContainer>().RemainingCards();
		EngineHost.Click("HUD/Dwarf");
		EngineHost.Wait(2f);
		// The dwarf removes 3 of the remaining table cards.
		Assert.Equal(left - 3, UnityEngine.Object.FindObjectOfType<TableCardsContainer>().RemainingCards());

		Card open = Array.Find(UnityEngine.Object.FindObjectOfType<TableCardsContainer>()._cards, c => !c.killed && c.activated);
		EngineHost.Click("HUD/Elf");
		// The elf, then a click on a card, removes that card.
		EngineHost.Click(EngineHost.Path(open.gameObject));
		EngineHost.Wait(2f);
		Assert.True(open.killed);
	}

	[Fact]
	public void AnIncidentalBoosterShowsAfterItsMovesAndFiresWhenItsCardIsPlayed()
	{
		_player = StartLevel(2);
		// With all of the chance on the first kind, Init is rerun so the booster that appears is
		// the positive one.
		LevelModel.Instance.level.i_b_percent = new int[] { 100, 0, 0 };
		IncidentalBoosterController controller = UnityEngine.Object.FindObjectOfType<IncidentalBoosterController>();
		controller.Init();
		Assert.DoesNotContain("IncidentalBoosters/Positive", Screen());
		int moves = LevelModel.Instance.level.i_b_moves;
		for (int i = 0; i < moves; i++) Play(Array.Find(UnityEngine.Object.FindObjectOfType<TableCardsContainer>()._cards, c => !c.killed && c.activated));
		Assert.Contains("IncidentalBoosters/Positive", Screen());
		Card card = controller.I_b_card;
		int deck = Deck()._selected_card_id;
		int hidden = UnityEngine.Object.FindObjectOfType<TableCardsContainer>().HiddenCards().Count;
		Play(card);
		EngineHost.Wait(2f);
		// Either effect is accepted: more deck cards or fewer hidden table cards.
		Assert.True(Deck()._selected_card_id > deck || UnityEngine.Object.FindObjectOfType<TableCardsContainer>().HiddenCards().Count < hidden);
	}

	[Fact]
	public void TheFriendHelperComesAtItsThresholdAndBringsItsCards()
	{
		_player = StartLevel(5);
		FriendHelperVO helper = AppConfig.Instance.FRIEND_HELPER[5];
		// Chance is set to 100 on the helper read at index 5.
		helper.chance = 100;
		Deck deck = Deck();
		while (deck._selected_card_id > helper.card_threshold - 5) EngineHost.Click(EngineHost.Path(deck._cards[deck._selected_card_id].gameObject));
		EngineHost.Wait(2f);
		Assert.Contains("Game/ferry_friend_helper(Clone)", Screen());
		int left = deck._selected_card_id;
		EngineHost.Click("Game/ferry_friend_helper(Clone)");
		EngineHost.Wait(3f);
		// Clicking the helper adds cards_add cards to the deck.
		Assert.Equal(left + helper.cards_add, deck._selected_card_id);
	}

	[Fact]
	public void TheInLevelTutorialOfLevelSevenUsesTheWizardForFree()
	{
		_player = StartLevel(7);
		EngineHost.Wait(2f);
		int cash = _player.Cash;
		Assert.Contains("tutorial_panel/Text/Title \"Wizard\"", Screen());
		EngineHost.Click("tutorial_panel/Circle");
		EngineHost.Wait(2f);
		Assert.False(Shown("tutorial_panel/Circle"));
		// The tutorial's wizard costs no cash and leaves the wizard stock at 0.
		Assert.Equal(cash, _player.Cash);
		Assert.Equal(0, AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].quantity);
	}
}
