/*
 * Checks that LevelVO.InitLevelData turns a JSON properties string into typed fields: puzzle
 * levels with tasks, incidental-booster settings and per-card arrays, and blitz levels with
 * columns, key cards and timing. Each test builds its level through Level, which sets properties
 * before calling InitLevelData. The constructor adds an AppConfig component first, because the
 * expected card positions are computed from AppConfig.Instance. The inputs mix JSON numbers and
 * quoted strings for the same kind of field, and both are expected to parse to the same ints and
 * bools.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelDataTests
{
	/// <summary>
	/// xUnit makes a new instance for every test, so each test adds its own AppConfig GameObject
	/// before any LevelVO is parsed.
	/// </summary>
	public LevelDataTests()
	{
		new GameObject("AppConfig").AddComponent<AppConfig>();
	}

	/// <summary>
	/// Order matters: properties must be set before InitLevelData, which reads them into the typed
	/// fields.
	/// </summary>
	static LevelVO Level(string properties)
	{
		LevelVO level = new LevelVO();
		level.properties = properties;
		level.InitLevelData();
		return level;
	}

	[Fact]
	public void PuzzleLevelReadsTasksBoostersAndCards()
	{
		// Per card, the asserts tie element 3 to rot, 4 to face_up, 5 to activated, 6 to
		// childs_ids, 7 to depth and 8 to the kind ("wax", "goal", or "" for none); elements 1 and
		// 2 feed iks and igrek.
		LevelVO level = Level("{\"mode\":\"puzzle\",\"cards_deck\":\"24\",\"i_b_percent\":[\"10\",\"20\",\"30\"],\"i_b_moves\":5,"
			+ "\"i_b_time\":\"60\",\"i_b_strength\":[1,2],\"tasks\":[\"1\",\"3\"],\"tasks_values\":[\"10\",\"5\"],\"cards\":["
			+ "[0,225,110,-15,true,false,[1,2],3,\"wax\"],"
			+ "[1,110,0,0,\"false\",\"true\",[],1,\"goal\"],"
			+ "[2,330,0,0,false,true,[],2,\"\"]]}");

		Assert.Equal("puzzle", level.mode);
		Assert.Equal(24, level.cards_deck);
		Assert.Equal(new int[] { 10, 20, 30 }, level.i_b_percent);
		Assert.Equal(5, level.i_b_moves);
		Assert.Equal(60, level.i_b_time);
		Assert.Equal(new int[] { 1, 2 }, level.i_b_strength);
		// With no wood_pieces key the count stays 0.
		Assert.Equal(0, level.quantity_of_wood_pieces);
		// Task ids 1 and 3 come back with 0 in front, and their values likewise; in the next test
		// a list already starting with task 0 is kept as given.
		Assert.Equal(new List<int> { 0, 1, 3 }, level.tasks);
		Assert.Equal(new List<int> { 0, 10, 5 }, level.tasks_values);
		Assert.Equal(3, level.cards.Count);
		CardProperties wax = level.cards[0];
		Assert.True(wax.face_up);
		Assert.False(wax.activated);
		Assert.Equal(3, wax.depth);
		Assert.Equal(-15f, wax.rot);
		Assert.Equal(new List<int> { 1, 2 }, wax.childs_ids);
		Assert.True(wax.wax_mode);
		Assert.False(wax.goal);
		// The expected position uses AppConfig's card size and dialogsMulty, so the assert holds
		// whatever those settings are; 3 is the decimal precision.
		Assert.Equal((204 + 2 + AppConfig.Instance.card_width / 2f - 400) * AppConfig.Instance.dialogsMulty, wax.iks, 3);
		Assert.Equal((-110 + 80 - AppConfig.Instance.card_height / 2f + 200) * AppConfig.Instance.dialogsMulty, wax.igrek, 3);
		Assert.True(level.cards[1].goal);
		// The quoted "true" in element 5 still sets activated.
		Assert.True(level.cards[1].activated);
		Assert.False(level.cards[2].goal || level.cards[2].wax_mode || level.cards[2].wild_card);
		Assert.Empty(level.cards[2].childs_ids);
	}

	[Fact]
	public void PuzzleLevelWithTaskZeroAndWoodKeepsItsTasks()
	{
		// wood_pieces is quoted here and must still parse to 4.
		LevelVO level = Level("{\"mode\":\"puzzle\",\"cards_deck\":10,\"i_b_percent\":[1,2,3],\"i_b_moves\":1,\"i_b_time\":1,"
			+ "\"i_b_strength\":[1,1],\"wood_pieces\":\"4\",\"tasks\":[0,2],\"tasks_values\":[3,40],"
			+ "\"cards\":[[0,0,0,0,true,true,[],1,\"wood\"],[1,0,0,0,true,true,[],1,\"ice_cure\"]]}");

		Assert.Equal(4, level.quantity_of_wood_pieces);
		Assert.Equal(new List<int> { 0, 2 }, level.tasks);
		Assert.Equal(new List<int> { 3, 40 }, level.tasks_values);
		Assert.True(level.cards[0].wood_mode);
		Assert.True(level.cards[1].ice_cure);
	}

	[Fact]
	public void BlitzLevelReadsColumnsKeysAndTime()
	{
		// A blitz level has no cards or tasks keys, yet both lists must exist and be empty rather
		// than null.
		LevelVO level = Level("{\"mode\":\"blitz\",\"cards_deck\":30,\"lines\":5,\"cards_table\":\"28\",\"key_card_1\":3,"
			+ "\"key_card_2\":6,\"timelines\":4,\"time_bonus\":10,\"level_time\":90}");

		Assert.Equal("blitz", level.mode);
		Assert.Equal(30, level.cards_deck);
		Assert.Equal(5, level.lines);
		Assert.Equal(28, level.cards_table);
		Assert.Equal(3, level.key_card_1);
		Assert.Equal(6, level.key_card_2);
		Assert.Equal(4, level.timelines);
		Assert.Equal(10, level.time_bonus);
		Assert.Equal(90, level.level_time);
		Assert.Empty(level.cards);
		Assert.Empty(level.tasks);
	}
}
