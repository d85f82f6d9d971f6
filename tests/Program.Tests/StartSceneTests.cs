// Jobs S1 to S5 of the Start scene, run as the start builds it, against the game server's stand-in started in-process.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StartSceneTests : GameTest
{
	const string Device = "start-device";

	public StartSceneTests() : base(Device) {}

	// Frames run until the game asks for another scene.
	static string NextScene()
	{
		// LoadedScene stays null until the game asks for a scene; it gives up after 600 frames and
		// then returns null.
		for (int i = 0; i < 600 && EngineHost.LoadedScene == null; i++) EngineHost.Frame();
		return EngineHost.LoadedScene;
	}

	[Fact]
	public void LoginScreenOffersFacebookAndGuest()
	{
		StartGame();

		string screen = EngineHost.ScreenText();
		Assert.Contains("FbRegisterButton/Label \"Connect with Facebook\"", screen);
		Assert.Contains("GuestButton/Label \"Play As Guest\"", screen);
	}

	[Fact]
	public void NewGuestLosesALifeAndPlaysLevelOneThenReturnsToTheMapPastItsBackgrounds()
	{
		StartGame();
		EngineHost.Click("GuestButton");

		// A new guest goes straight into level 1 without the map.
		Assert.Equal("LevelScene", NextScene());
		GameServer.Player player = _server.Players[Device];
		// Lives is compared to 3 decimal places, since the server keeps it as a fraction.
		Assert.Equal(player.LifeSlots - 1, player.Lives, 3);
		Assert.Equal(player.UserId, PlayerModel.Instance.mobi_id);
		Assert.Equal(1, LevelModel.Instance.level.number);
		Assert.Equal("puzzle", LevelModel.Instance.level.mode);
		Assert.NotEmpty(TextUtil.Instance.lang);
		Assert.True(AppModel.Instance.items_library.ContainsKey(AppConfig.BOOST_EXTRA_CARDS));
		// Each level in the library belongs to one of the first three areas.
		Assert.Equal(AppModel.Instance.levels_library.Count, AppModel.Instance.areas_library[0].levels_library.Count + AppModel.Instance.areas_library[1].levels_library.Count + AppModel.Instance.areas_library[2].levels_library.Count);
		Assert.True(File.Exists(Path.Combine(_data_path, "levels.bin")));

		// The server's record is changed before the next start: level 1 scored and level 21
		// reached, so the guest now lands on the map.
		player.HiScores[1] = 500;
		player.Stars[1] = 2;
		player.MaxLevel = 21;
		StartGame();
		EngineHost.Click("GuestButton");

		Assert.Equal("MapScene", NextScene());
		// The server's level 1 score shows at index 0 of the client's hi_scores.
		Assert.Equal(500, PlayerModel.Instance.player.hi_scores[0]);
		// 25 map background files are downloaded into the android800 folder, and then a flag in
		// PlayerPrefs is set to 1.
		Assert.Equal(25, Directory.GetFiles(Path.Combine(_data_path, "MapBackgrounds_03_2015", "android800")).Length);
		Assert.Equal(1, PlayerPrefs.GetInt("map_backgrounds_ready_06_2018"));
	}

	// The rules the init rests on: payment packages, lives from a fractional value, the config's lists.
	[Fact]
	public void InitReadsPackagesLivesAndConfigLists()
	{
		StartGame();
		EngineHost.Click("GuestButton");
		NextScene();
		GameServer.Player player = _server.Players[Device];
		player.HiScores[1] = 100;
		// 2.5 lives, stamped with the current time.
		player.Lives = 2.5;
		player.LivesTime = _server.State.Now;
		StartGame();
		EngineHost.Click("GuestButton");
		NextScene();

		// Server packages 1 and 6 are left out of the list, and the others get client ids: server
		// 2 becomes 1 and server 16 becomes 10.
		Assert.DoesNotContain(AppModel.Instance.packages, p => p.server_id == 1 || p.server_id == 6);
		Assert.Equal(1, AppModel.Instance.packages.Find(p => p.server_id == 2).id);
		Assert.Equal(5, AppModel.Instance.packages.Find(p => p.server_id == 15).id);
		Assert.Equal(10, AppModel.Instance.packages.Find(p => p.server_id == 16).id);
		Assert.Equal(11, AppModel.Instance.packages.Find(p => p.server_id == 11).id);

		// 2.5 becomes 2 whole lives, and the half life left sets the next refill at half of
		// LIFE_REFILL_TIME, with 5 seconds allowed for time that has passed.
		Assert.Equal(2, PlayerModel.Instance.player.lives);
		Assert.InRange(ChronoModel.Instance.life_refill_time - ChronoModel.Instance.current_time, AppConfig.Instance.LIFE_REFILL_TIME / 2 - 5, AppConfig.Instance.LIFE_REFILL_TIME / 2);

		Assert.Equal(10, AppConfig.Instance.TREASURES[0].stars);
		Assert.Equal(100, AppConfig.Instance.TREASURES[0].coins);
		Assert.Equal(2, AppConfig.Instance.TREASURES[1].cash);
		Assert.True(AppConfig.Instance.INVITE_DISPLAY[6]);
		Assert.Equal(2, AppConfig.Instance.TUTORIALS[2]);
		FriendHelperVO helper = AppConfig.Instance.FRIEND_HELPER[5];
		Assert.Equal(new int[] { 50, 5, 3 }, new int[] { helper.chance, helper.card_threshold, helper.cards_add });
	}

	[Fact]
	public void FacebookUserInitsMergesTheGuestAndLogsInByHimselfNextTime()
	{
		StartGame();
		EngineHost.Click("GuestButton");
		NextScene();
		// The guest's coins are changed so the merge can be checked afterwards.
		_server.Players[Device].Coins = 1234;

		Prime31.FacebookAndroid.userId = "fb-100";
		Prime31.FacebookAndroid.userName = "Ann";
		StartGame();
		EngineHost.Click("FbRegisterButton");

		Assert.Equal("LevelScene", NextScene());
		// The guest's record is gone, and its 1234 coins now belong to the Facebook record.
		Assert.False(_server.Players.ContainsKey(Device));
		Assert.Equal(1234, _server.Players["fb-100"].Coins);
		Assert.Equal("fb", AppModel.Instance.user_type);

		// The third start gets no click: the Facebook player goes into the level by himself.
		StartGame();
		Assert.Equal("LevelScene", NextScene());
		Assert.Equal("fb-100", PlayerModel.Instance.player.user_id);

		// Reload from the connection problem, with the texts already loaded, logs him in once.
		Assert.Single(Reload(), l => l.Contains("/init/uid/fb-100/"));
	}

	// Reload from the connection problem: the requests the server logged until the next scene, which is the level.
	string[] Reload()
	{
		// The log is attached before the panel opens, so it holds only what the reload requests.
		StringWriter log = new StringWriter();
		_server.Log = log;
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		EngineHost.Wait(1f);
		EngineHost.Click("connection_problem/Reload");
		EngineHost.Frame();
		// Clears the "Start" load made by the Reload click's frame, so NextScene waits for the
		// scene that comes after it.
		EngineHost.LoadedScene = null;
		Assert.Equal("LevelScene", NextScene());
		// One entry for each logged request line.
		return log.ToString().Split('\n');
	}

	[Fact]
	public void ConnectionProblemOffersReload()
	{
		// The server is stopped before the start, so the guest's init fails.
		_server.Stop();
		StartGame();
		EngineHost.Click("GuestButton");
		EngineHost.Wait(1f);

		Assert.Contains("Pop Ups Controller/connection_problem/Title \"Connection Problem\"", EngineHost.ScreenText());

		EngineHost.Click("connection_problem/Reload");
		EngineHost.Wait(1f);
		// Reload loads "Start" again.
		Assert.Equal("Start", EngineHost.LoadedScene);
		Assert.Contains("GuestButton/Label \"Play As Guest\"", EngineHost.ScreenText());

		// A guest who has been through the init goes on by himself, with one init.
		_server.Start(_server.Port);
		// Clears the "Start" left by the reload, so NextScene sees the next load.
		EngineHost.LoadedScene = null;
		EngineHost.Click("GuestButton");
		Assert.Equal("LevelScene", NextScene());
		Assert.Single(Reload(), l => l.Contains("/initMobi/"));
	}

	[Fact]
	public void NewAreaLevelsAreMergedIntoTheCacheAndANewLevelsVersionFetchesThemAgain()
	{
		StartGame();
		EngineHost.Click("GuestButton");
		NextScene();
		// The wait gives the game time to store the levels version in PlayerPrefs.
		EngineHost.Wait(6f);
		Assert.Equal("1", PlayerPrefs.GetString("levels_version"));

		string levels = Path.Combine(_data_path, "levels.bin");
		long before = new FileInfo(levels).Length;
		_server.Players[Device].AreasOwned.Add(2);
		StartGame();
		EngineHost.Click("GuestButton");
		NextScene();
		// Owning area 2 adds its levels to the cache, so levels.bin grows, and maxArea becomes 2.
		Assert.True(new FileInfo(levels).Length > before);
		Assert.Equal(2, PlayerPrefs.GetInt("maxArea"));

		// A new version from the server makes the game fetch the levels again and store "2".
		_server.LevelsVersion = "2";
		StartGame();
		EngineHost.Click("GuestButton");
		NextScene();
		EngineHost.Wait(6f);
		Assert.Equal("2", PlayerPrefs.GetString("levels_version"));

		// A cut cache is read again from the server's answer.
		int count = AppModel.Instance.levels_library.Count;
		// 100 bytes overwrite the cache; the next start rebuilds the same number of levels from
		// the server's answer.
		File.WriteAllBytes(levels, new byte[100]);
		StartGame();
		EngineHost.Click("GuestButton");
		Assert.Equal("LevelScene", NextScene());
		Assert.Equal(count, AppModel.Instance.levels_library.Count);
	}
}
