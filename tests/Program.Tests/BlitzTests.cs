// Job L4: a blitz level (level 4 of the server stand-in's data), its slots, key cards, time line and timer.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the Engine collection run one at a time, since EngineHost and the model singletons are
/// global.
/// </summary>
[Collection("Engine")]
public class BlitzTests : GameTest
{
	const string Device = "blitz-device";

	public BlitzTests() : base(Device) {}

	static TableCardsContainer Table() { return UnityEngine.Object.FindObjectOfType<TableCardsContainer>(); }

	// The seconds the timer shows.
	static int TimeLeft()
	{
		string screen = Screen();
		Func<string, int> digit = name =>
		{
			// Skips "LevelTime/" (10 characters), the name, and a space and quote (2 more), which
			// is 12 plus the name's length, to land on the label's text.
			int at = screen.IndexOf("LevelTime/" + name + " \"") + name.Length + 12;
			return int.Parse(screen.Substring(at, screen.IndexOf('"', at) - at));
		};
		// The timer is three labels; for example 1, 2 and 5 give 60 + 20 + 5 = 85 seconds.
		return digit("Minutes") * 60 + digit("TenSeconds") * 10 + digit("Seconds");
	}

	static void Play(Card card, Slot slot) { PlayOn(slot, card, 1f); }

	static Card Active(bool key)
	{
		// Returns null when no live, activated card of that kind is on the table.
		return Array.Find(Table()._cards, c => !c.killed && c.activated && c.Key == key);
	}

	[Fact]
	public void ABlitzLevelDealsItsColumnsPlaysIntoItsSlotsAndEndsOnTime()
	{
		StartLevel(4);
		string screen = Screen();
		Assert.Contains("Deck/Slot1/card(Clone)/Face [", screen);
		Assert.Contains("Deck/Slot2/Lock [slot_lock]", screen);
		Assert.Contains("Deck/Slot3/Lock [slot_lock]", screen);
		Assert.Contains("Table/Cards/TimeLine/Line [time_line]", screen);
		Assert.Contains(EngineHost.Path(Active(false).gameObject) + "/Face [", screen);
		int time = TimeLeft();
		// At least one second and at most ten have run by the time the level is on screen.
		Assert.InRange(time, LevelModel.Instance.level.level_time - 10, LevelModel.Instance.level.level_time - 1);

		Card card = Active(false);
		Play(card, Deck().slot_1);
		Assert.True(card.killed);
		Assert.Equal(card.getFace(), Deck().slot_1.OpenCardFace());
		Assert.True(LevelModel.Instance.score >= AppConfig.Instance.POINTS_UNIT * 1.5f);
		Assert.Contains("Game/Points/Number \"" + LevelModel.Instance.score + "\"", Screen());

		// Playing a key card on the open slot unlocks slot 2 and leaves slot 3 locked.
		Play(Active(true), Deck().slot_1);
		Assert.DoesNotContain("Deck/Slot2/Lock", Screen());
		Assert.Contains("Deck/Slot2/card(Clone)/Face [", Screen());
		Assert.Contains("Deck/Slot3/Lock [slot_lock]", Screen());

		// Waiting two seconds past the shown time ends the level with lost reason 8.
		EngineHost.Wait(TimeLeft() + 2f);
		Assert.True(Shown("game_over"));
		Assert.Equal(8, LevelModel.Instance.lost_reason_id);
	}

	[Fact]
	public void AnOpenSlotTakesTheCardsThatMatchItsOwnAndTheTimeLineGivesItsBonus()
	{
		StartLevel(4);
		Play(Active(true), Deck().slot_1);
		string open = Deck().slot_1.OpenCardFace();
		// Picks a card that does not match slot 1's open card; played on slot 2, it becomes slot
		// 2's open card while slot 1 keeps its own.
		Card card = Array.Find(Table()._cards, c => !c.killed && c.activated && !new CardOperations().CompareCards(c.getFace(), open));
		Play(card, Deck().slot_2);
		Assert.Equal(card.getFace(), Deck().slot_2.OpenCardFace());
		Assert.Equal(open, Deck().slot_1.OpenCardFace());

		Transform line = Table().time_line.transform;
		float y = line.localPosition.y;
		int before = 0, after = 0;
		// Plays at most 20 cards and stops once the time line moves, so before and after bracket
		// the last play only.
		for (int i = 0; i < 20 && line.localPosition.y == y; i++)
		{
			before = TimeLeft();
			Play(Active(false) ?? Active(true), Deck().slot_1);
			after = TimeLeft();
		}
		Assert.True(line.localPosition.y < y);
		// That play adds time_bonus seconds, less up to two seconds spent while it ran.
		Assert.InRange(after, before - 2 + LevelModel.Instance.level.time_bonus, before + LevelModel.Instance.level.time_bonus);
	}

	[Fact]
	public void EnoughPointsWhenTheTimeRunsOutWinTheLevel()
	{
		GameServer.Player player = StartLevel(4);
		Play(Active(false), Deck().slot_1);
		// The thresholds are lowered after the play, so the score ends at or above 10 and below
		// 1000, which is one star.
		LevelModel.Instance.level.stars = new int[] { 10, 1000, 2000 };
		EngineHost.Wait(TimeLeft() + 5f);
		Assert.True(Shown("completed"));
		Assert.Equal(LevelModel.Instance.score, player.HiScores[4]);
		Assert.Equal(1, player.Stars[4]);
	}
}
