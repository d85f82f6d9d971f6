// Jobs L1, L5, L6 and L7 of LevelScene, played as a new guest from the start, against the game server's stand-in started in-process.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Sharing the Engine collection keeps xUnit from running these tests in parallel with the other
/// classes that drive the same engine.
/// </summary>
[Collection("Engine")]
public class LevelSceneTests : GameTest
{
	/// <summary>
	/// Key of this class's player in _server.Players; each test class uses its own device name.
	/// </summary>
	const string Device = "level-device";

	public LevelSceneTests() : base(Device) {}

	// A new guest: the start, "Play As Guest", LevelScene with level 1, its tutorial and then its task panel.
	static void StartLevelOne()
	{
		StartGame();
		EngineHost.Click("GuestButton");
		// Waits at most 600 frames for LevelScene, so a failed login ends in a failed assert, not
		// a hang.
		for (int i = 0; i < 600 && Application.loadedLevelName != "LevelScene"; i++) EngineHost.Frame();
		EngineHost.Wait(1f);
		Assert.Contains("Pop Ups Controller/tutorial/Title \"How to play\"", Screen());
		EngineHost.Click("tutorial/Play");
		EngineHost.Wait(1f);
	}

	// The task panel's Play, then the deal.
	static void Play()
	{
		// The 4-second wait lets the deal finish before cards are clicked.
		EngineHost.Click("task_panel/Play");
		EngineHost.Wait(4f);
	}

	/// <summary>
	/// The first of OpenCardsValues is the face now on the slot, the one table cards are matched
	/// against.
	/// </summary>
	static string OpenCard() { return Deck().OpenCardsValues()[0]; }

	// An open table card that matches the open card (or, with matching false, one that does not).
	static Card TableCard(bool matching)
	{
		// Only live, activated, face-up cards count; returns null when none fits, so callers
		// wanting a match draw first.
		CardOperations rules = new CardOperations();
		foreach (Card c in UnityEngine.Object.FindObjectOfType<TableCardsContainer>()._cards)
			if (!c.killed && c.activated && c.face_visible && rules.CompareCards(c.getFace(), OpenCard()) == matching) return c;
		return null;
	}

	static void Click(Card card)
	{
		Assert.True(EngineHost.Click(EngineHost.Path(card.gameObject)));
		EngineHost.Wait(1f);
	}

	static void Draw()
	{
		Deck deck = Deck();
		// The deck card at _selected_card_id is the one drawn; DrawAll stops once that index falls
		// below 0.
		Click(deck._cards[deck._selected_card_id]);
	}

	static void DrawAll()
	{
		while (Deck()._selected_card_id >= 0) Draw();
	}

	// Plays the open matching cards, else draws, until the table is cleared or the deck is out; then the end of the level.
	static void PlayOut()
	{
		// Ends either with the table cleared or, via the break, with no match and an empty deck;
		// the 5-second wait then lets the end of the level and its save run.
		while (UnityEngine.Object.FindObjectOfType<TableCardsContainer>().RemainingCards() > 0)
		{
			Card card = TableCard(true);
			if (card != null) Click(card);
			else if (Deck()._selected_card_id >= 0) Draw();
			else break;
		}
		EngineHost.Wait(5f);
	}

	[Fact]
	public void LevelOneIsDealtAndAMatchingCardMovesToTheSlot()
	{
		StartLevelOne();

		string screen = Screen();
		Assert.Contains("Pop Ups Controller/task_panel/Info1 \"Collect all goal cards\"", screen);
		Play();
		screen = Screen();
		Assert.Contains("Game/LevelNumber/Number \"1\"", screen);
		Assert.Contains("Game/Task_info/TaskGoal/Symbol [taskgoal]", screen);
		Assert.Contains("Table/Cards/card(Clone)#1/Back [card_back]", screen);
		Assert.Contains("Deck/Slot1/card(Clone)/Face [" + OpenCard() + "]", screen);

		// A non-matching card must stay in play and add no points.
		Card wrong = TableCard(false);
		Click(wrong);
		Assert.False(wrong.killed);
		Assert.Equal(0, LevelModel.Instance.score);

		while (TableCard(true) == null) Draw();
		Card card = TableCard(true);
		string face = card.getFace();
		Click(card);
		Assert.True(card.killed);
		Assert.Equal(face, OpenCard());
		// The played card is the second card object under Slot1, now showing its face.
		Assert.Contains("Deck/Slot1/card(Clone)#2/Face [" + face + "]", Screen());
		Assert.Contains("Game/Points/Number \"" + LevelModel.Instance.score + "\"", Screen());
		Assert.True(LevelModel.Instance.score > 0);
		Assert.Contains("SeriesCounter/Counter \"1\"", Screen());

		Draw();
		// A draw resets the series counter from 1 to 0.
		Assert.Contains("SeriesCounter/Counter \"0\"", Screen());
	}

	[Fact]
	public void TheDealEndsWhenItsLastCardIsInPlace()
	{
		StartLevelOne();
		TableWithCards table = UnityEngine.Object.FindObjectOfType<TableWithCards>();
		// The last card is taken before Play, and its resting place is checked one frame after
		// Start_animation_finished, within 150 frames.
		Card last = table._tcc_cs._cards[table._tcc_cs._cards.Length - 1];
		EngineHost.Click("task_panel/Play");
		for (int i = 0; i < 150 && !table.Start_animation_finished; i++) EngineHost.Frame();
		EngineHost.Frame();
		Assert.Equal(new Vector3(last.iks, last.igrek, 0), last.transform.localPosition);
	}

	[Fact]
	public void TheTenfoldPointsLastOnlyWhileTheStreakIsPastItsBorder()
	{
		StartLevelOne();
		Play();
		// With the border lowered to 2, four plays build a streak; the draw breaks it, so the next
		// play earns exactly 2 × POINTS_UNIT, not the multiplied amount.
		AppConfig.Instance.STREAK_MULTIPLIER_BORDER = 2;
		TableCardsContainer table = UnityEngine.Object.FindObjectOfType<TableCardsContainer>();
		for (int i = 0; i < 4; i++) PlayOn(Deck().slot_1, Array.Find(table._cards, c => !c.killed && c.activated), 1f);
		int score = LevelModel.Instance.score;
		Draw();
		PlayOn(Deck().slot_1, Array.Find(table._cards, c => !c.killed && c.activated), 1f);
		Assert.Equal(2 * AppConfig.Instance.POINTS_UNIT, LevelModel.Instance.score - score);
	}

	[Fact]
	public void ALevelEndedWithTheDeckCardsItsTaskAsksMeetsTheTask()
	{
		StartLevel(6);
		while (Deck()._selected_card_id > 2) Draw();
		TableCardsContainer table = UnityEngine.Object.FindObjectOfType<TableCardsContainer>();
		while (!LevelModel.Instance.is_paused && table.RemainingCards() > 0) PlayOn(Deck().slot_1, Array.Find(table._cards, c => !c.killed && c.activated), 1f);
		EngineHost.Wait(5f);
		Assert.True(LevelModel.Instance.tasks_results[1]);
		Assert.Contains("completed/Task2/Success [task_completed]", Screen());
	}

	[Fact]
	public void UndoIsFreeOnceThenBoughtWithCashThenOpensTheCashShop()
	{
		StartLevelOne();
		Play();
		// Cash is read from the server record, so the asserts check what the server charged.
		GameServer.Player player = _server.Players[Device];
		int cash = player.Cash;
		int top = Deck()._selected_card_id;

		Draw();
		Draw();
		string open = OpenCard();
		EngineHost.Click("Game/Undo");
		Assert.NotEqual(open, OpenCard());
		// The first undo costs nothing.
		Assert.Equal(cash, player.Cash);

		EngineHost.Click("Game/Undo");
		EngineHost.Wait(1f);
		// The second undo charges UNDO_MOVE's price on the server, the client's cash mirrors it,
		// and both draws are undone.
		Assert.Equal(cash - AppModel.Instance.items_library[AppConfig.UNDO_MOVE].price, player.Cash);
		Assert.Equal(player.Cash, PlayerModel.Instance.player.cash);
		Assert.Equal(top, Deck()._selected_card_id);

		Draw();
		// Only the client's cash is zeroed; with it, undo opens the cash shop instead of charging.
		PlayerModel.Instance.player.cash = 0;
		EngineHost.Click("Game/Undo");
		Assert.True(Shown("cash"));
	}

	[Fact]
	public void ClearingTheTableSavesTheScoreAndStarsOnTheServerThenGoesToTheMap()
	{
		StartLevelOne();
		Play();
		PlayOut();

		Assert.True(Shown("completed"));
		GameServer.Player player = _server.Players[Device];
		// The server's hi score for level 1 equals the final score and its stars equal the 1-to-3
		// rating.
		Assert.Equal(LevelModel.Instance.score, player.HiScores[1]);
		int stars = LevelModel.Instance.stars;
		Assert.InRange(stars, 1, 3);
		Assert.Equal(stars, player.Stars[1]);
		Assert.Equal(player.LifeSlots, PlayerModel.Instance.player.lives);
		string screen = Screen();
		Assert.Contains("completed/Title \"Level 1\"", screen);
		Assert.Contains("completed/Task1/Success [task_completed]", screen);
		Assert.Contains("completed/Star" + stars + " [star]", screen);
		// Only as many stars as earned are drawn: with 2 stars, Star3 is absent.
		Assert.DoesNotContain("completed/Star" + (stars + 1), screen);

		EngineHost.Click("completed/Play");
		Assert.Equal("MapScene", EngineHost.LoadedScene);
	}

	[Fact]
	public void AFailedSaveShowsTheConnectionProblem()
	{
		StartLevelOne();
		Play();
		// With the server stopped before the level ends, the save fails and the completed popup
		// must not appear.
		_server.Stop();
		PlayOut();

		Assert.True(Shown("connection_problem"));
		Assert.False(Shown("completed"));
	}

	[Fact]
	public void OutOfCardsTheEndOfferAddsCardsForCashOrEndsTheLevelWithItsReason()
	{
		StartLevelOne();
		Play();
		GameServer.Player player = _server.Players[Device];
		int cash = player.Cash;
		DrawAll();
		EngineHost.Click("Game/EndLevel");
		EngineHost.Wait(1f);
		Assert.Contains("end_booster/Title \"Extra Cards\"", Screen());

		// With zero cash, Buy opens the cash shop over the still-open offer; cash is then restored
		// so the second Buy succeeds.
		PlayerModel.Instance.player.cash = 0;
		EngineHost.Click("end_booster/Buy");
		Assert.True(Shown("cash"));
		Assert.True(Shown("end_booster"));
		EngineHost.Click("cash/Close");
		PlayerModel.Instance.player.cash = cash;
		EngineHost.Click("end_booster/Buy");
		EngineHost.Wait(3f);
		Assert.Equal(cash - AppModel.Instance.items_library[AppConfig.END_BOOST_EXTRA_CARDS].price, player.Cash);
		// The deck was empty at index -1, so adding END_EXTRA_CARDS_VALUE cards puts the top index
		// at that value minus 1.
		Assert.Equal(AppConfig.END_EXTRA_CARDS_VALUE - 1, Deck()._selected_card_id);
		Assert.False(LevelModel.Instance.is_paused);

		DrawAll();
		EngineHost.Click("Game/EndLevel");
		EngineHost.Wait(1f);
		// Exit ends the level as lost: task 1 failed and no hi score sent for level 1.
		EngineHost.Click("end_booster/Exit");
		EngineHost.Wait(3f);
		Assert.True(Shown("game_over"));
		Assert.False(LevelModel.Instance.won);
		Assert.False(LevelModel.Instance.tasks_results[0]);
		Assert.Contains("game_over/Task1/Fail [task_failed]", Screen());
		Assert.False(player.HiScores.ContainsKey(1));
	}

	[Fact]
	public void TimeRunningOutInATimedPuzzleOffersExtraTime()
	{
		StartLevelOne();
		// Area 2 is granted on the server, then the game restarts so the client loads it before
		// level 5 is set up directly.
		_server.Players[Device].AreasOwned.Add(2);
		StartGame();
		EngineHost.Click("GuestButton");
		for (int i = 0; i < 600 && EngineHost.LoadedScene == null; i++) EngineHost.Frame();
		LevelModel.Instance.current_level = 5;
		// levels_library is indexed from zero, so index 4 is level 5, and InitLevelData must run
		// before the scene loads.
		LevelModel.Instance.level = AppModel.Instance.levels_library[4];
		LevelModel.Instance.level.InitLevelData();
		EngineHost.LoadScene("LevelScene");
		EngineHost.Wait(2f);
		Play();
		// Waits the second task value plus 5 seconds, so the level's time is past when the offer
		// is checked.
		EngineHost.Wait(LevelModel.Instance.level.tasks_values[1] + 5f);

		Assert.Contains("end_booster/Title \"Extra Time\"", Screen());
		EngineHost.Click("end_booster/Buy");
		EngineHost.Wait(3f);
		Assert.False(Shown("end_booster"));
		Assert.Contains("Game/LevelTime/TenSeconds \"2\"", Screen());
	}

	[Fact]
	public void TheSettingsButtonPausesForExitOrResume()
	{
		StartLevelOne();
		Play();

		// Settings pauses the level; Resume unpauses, and Exit leaves for the map.
		EngineHost.Click("HUD/Settings");
		Assert.True(Shown("exit_game"));
		Assert.True(LevelModel.Instance.is_paused);
		EngineHost.Click("exit_game/Resume");
		Assert.False(Shown("exit_game"));
		Assert.False(LevelModel.Instance.is_paused);

		EngineHost.Click("HUD/Settings");
		EngineHost.Click("exit_game/Exit");
		Assert.Equal("MapScene", EngineHost.LoadedScene);
	}
}
