// Jobs M1 to M7 of MapScene: a guest who played level 1 starts again, against the game server's stand-in started in-process.
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MapSceneTests : GameTest
{
	/// <summary>
	/// Key of this class's player in _server.Players, separate from the other test classes.
	/// </summary>
	const string Device = "map-device";

	public MapSceneTests() : base(Device) {}

	[Fact]
	public void TheMapShowsTheLevelsByProgressTheAvatarTheChestAndTheHud()
	{
		// The lambda edits the server record before the map opens: level 2 scored with 3 stars and
		// max level 3, beside level 1 already played.
		GameServer.Player player = PlayerOnMap(p => { p.HiScores[2] = 300; p.Stars[2] = 3; p.MaxLevel = 3; });

		string screen = Screen();
		Assert.Contains("Levels/level#1/Number \"1\"", screen);
		Assert.Contains("Levels/level#1/Background [level_normal]", screen);
		Assert.Contains("Levels/level#1/Stars [star_2]", screen);
		Assert.Contains("Levels/level#2/Stars [star_3]", screen);
		Assert.Contains("Levels/level#3/Background [level_new]", screen);
		Assert.DoesNotContain("Levels/level#3/Stars", screen);
		Assert.DoesNotContain("level#4", screen);
		Assert.Contains("Levels/level#3/avatar(Clone)/Holder [avatar_holder]", screen);
		// The chest counts all stars so far: 2 from level 1 plus 3 from level 2 gives 5.
		Assert.Contains("Levels/chest(Clone)/Label \"5/10\"", screen);
		Assert.Contains("HUD/Coins \"" + player.Coins + "\"", screen);
		Assert.Contains("HUD/Cash/Label \"" + player.Cash + "\"", screen);
		// One life was spent playing level 1.
		Assert.Contains("HUD/Lives \"" + (player.LifeSlots - 1) + "\"", screen);
	}

	[Fact]
	public void ALevelClickedOpensItsPreLevelOrWithNoLivesTheLifeShop()
	{
		GameServer.Player player = PlayerOnMap(p => {});

		// Clicking a level sets it as the current level and loads its data before the pre-level
		// popup opens.
		EngineHost.Click("Levels/level#2");
		Assert.Equal(2, LevelModel.Instance.current_level);
		Assert.Equal(2, LevelModel.Instance.level.number);
		Assert.True(Shown("Pop ups panel/pre_level_puzzle_tablet"));

		// With no lives and the timer just restarted, clicking a level opens the life shop
		// instead.
		player.Lives = 0;
		player.LivesTime = _server.State.Now;
		PlayerOnMap(p => {});
		EngineHost.Click("Levels/level#2");
		Assert.True(Shown("Pop ups panel/life"));
	}

	[Fact]
	public void TheDailyBonusOfTheSecondDayIsCollectedAndOffersTheDoubleBonus()
	{
		// Moving LastBonusDay back one day makes this start the second bonus day.
		GameServer.Player player = PlayerOnMap(p => p.LastBonusDay--);

		string screen = Screen();
		Assert.Contains("bonus_daily/Day1/Amount \"50\"", screen);
		Assert.Contains("bonus_daily/Day2/Border [pre_level_img_bg_cyan]", screen);
		Assert.Contains("bonus_daily/Day3/Border [pre_level_img_bg]", screen);
		int coins = PlayerModel.Instance.player.coins;
		// The server already holds the bonus coins while the client's count still lags by the
		// fixed sum.
		Assert.Equal(coins + 100 + 50 + 100, player.Coins);

		EngineHost.Click("bonus_daily/Collect");
		// Close, clicked while the coins fly, collects nothing more
		EngineHost.Click("bonus_daily/Close");
		EngineHost.Wait(4f);
		Assert.False(Shown("Pop ups panel/bonus_daily"));
		Assert.Contains("HUD/Coins \"" + player.Coins + "\"", Screen());

		// Another day back reopens the bonus, which now offers the Double Bonus purchase.
		player.LastBonusDay--;
		PlayerOnMap(p => {});
		EngineHost.Click("DoubleBonus/Buy");
		Assert.Contains("permanent_booster/Name \"Double Bonus\"", Screen());
	}

	[Fact]
	public void TheHudHiddenAndShownAgainStillFollowsTheCoinsCashAndLives()
	{
		PlayerOnMap(p => {});
		GameObject hud = GameObject.Find("HUD");
		// Turning the HUD off and on must not stop it following PlayerModel.Updated.
		hud.SetActive(false);
		hud.SetActive(true);

		PlayerModel.Instance.player.coins += 10;
		PlayerModel.Instance.player.cash += 1;
		PlayerModel.Instance.player.lives -= 1;
		PlayerModel.Instance.Updated();
		string screen = Screen();
		Assert.Contains("HUD/Coins \"" + PlayerModel.Instance.player.coins + "\"", screen);
		Assert.Contains("HUD/Cash/Label \"" + PlayerModel.Instance.player.cash + "\"", screen);
		Assert.Contains("HUD/Lives \"" + PlayerModel.Instance.player.lives + "\"", screen);
	}

	[Fact]
	public void WinningTheLastLevelOfAnAreaClaimsTheNextAndTheBalloonBringsThePlayerThere()
	{
		// Owning area 1 with level 4 won makes the map claim area 2 on the server and open level 5
		// as new.
		GameServer.Player player = PlayerOnMap(p => { p.AreasOwned.Add(1); p.HiScores[4] = 200; p.Stars[4] = 1; p.MaxLevel = 4; });
		EngineHost.Wait(5f);

		Assert.Contains(2, player.AreasOwned);
		Assert.Equal(5, PlayerModel.Instance.player.max_level);
		Assert.Contains("Levels/level(Clone)/Number \"5\"", Screen());
		Assert.Contains("Levels/level(Clone)/Background [level_new]", Screen());

		// level 6, the last of area 2, won in the same run: back on the map, area 3 is claimed
		player.HiScores[6] = 200;
		player.Stars[6] = 1;
		player.MaxLevel = 6;
		// The client's stars list is indexed from zero, so level 6 is written at index 5.
		PlayerModel.Instance.player.stars[5] = 1;
		PlayerModel.Instance.player.max_level = 6;
		EngineHost.LoadScene("MapScene");
		EngineHost.Wait(5f);
		Assert.Contains(3, player.AreasOwned);
		Assert.Contains("Levels/level(Clone)/Number \"7\"", Screen());
	}

	[Fact]
	public void WithNoAreaLeftTheMoreLevelsSignShowsItsDate()
	{
		// With every area owned and level 8 won, no area is left to claim and the more-levels
		// message shows.
		GameServer.Player player = PlayerOnMap(p => { p.AreasOwned.Add(2); p.AreasOwned.Add(3); p.HiScores[8] = 150; p.Stars[8] = 2; p.MaxLevel = 8; });

		Assert.True(Shown("Pop ups panel/simple_message"));
		string screen = Screen();
		Assert.Contains("MoreLevels/Message \"More Levels Coming:\"", screen);
		Assert.Contains("MoreLevels/Date \"15.01.2027\"", screen);
	}

	[Fact]
	public void AWonChestThrowsItsCoinsAndCashToTheHud()
	{
		PlayerOnMap(p => {});
		int coins = PlayerModel.Instance.player.coins;
		int cash = PlayerModel.Instance.player.cash;
		TreasureVO treasure = AppConfig.Instance.TREASURES[0];

		// Setting the stars to the chest's requirement and flagging the treasure as won makes the
		// reloaded map hand it out.
		PlayerModel.Instance.player.overall_stars = treasure.stars;
		LevelModel.Instance.is_treasure_won = true;
		EngineHost.LoadScene("MapScene");
		EngineHost.Wait(10f);

		// Coins arrive in whole groups of 15: e.g. 100 coins would add 100 / 15 × 15 = 90.
		Assert.Equal(coins + treasure.coins / 15 * 15, PlayerModel.Instance.player.coins);
		Assert.Equal(cash + treasure.cash, PlayerModel.Instance.player.cash);
		Assert.Contains("HUD/Coins \"" + PlayerModel.Instance.player.coins + "\"", Screen());
	}

	[Fact]
	public void WhenTheLifeTimerRunsOutTheLivesAndTheirRefillTimeComeFromTheServer()
	{
		GameServer.Player player = PlayerOnMap(p => {});
		Assert.Contains("HUD/Lives \"" + (player.LifeSlots - 1) + "\"", Screen());

		int refill = _server.State.RefillTime;
		double now = _server.State.Now + refill / 2;
		// The clock lambda captures now, so the later now += refill moves the server time too.
		_server.State.Clock = () => now;
		// Forcing the client timer to expire in 1 second makes it ask the server for lives and
		// refill time.
		ChronoModel.Instance.life_refill_time = ChronoModel.Instance.current_time + 1;
		EngineHost.Wait(2f);
		Assert.Equal(player.LifeSlots - 1, PlayerModel.Instance.player.lives);
		// Halfway through a refill, no life is added and about half the refill time remains, with
		// 5 seconds of leeway.
		Assert.InRange(ChronoModel.Instance.life_refill_time - ChronoModel.Instance.current_time, refill / 2 - 5, refill / 2);

		now += refill;
		ChronoModel.Instance.life_refill_time = ChronoModel.Instance.current_time + 1;
		EngineHost.Wait(2f);
		Assert.Contains("HUD/Lives \"" + player.LifeSlots + "\"", Screen());
		// A full refill later the lives are full and the timer shows "-".
		Assert.Equal("-", ChronoModel.Instance.lives_time);
	}

	[Fact]
	public void ALevelStartedFromThePreLevelWithFullLivesStartsTheLifeTimer()
	{
		// With full lives no timer runs, so lives_time is "-" until a level is started.
		GameServer.Player player = PlayerOnMap(p => { p.Lives = p.LifeSlots; p.LivesTime = _server.State.Now; });
		Assert.Equal("-", ChronoModel.Instance.lives_time);

		EngineHost.Click("Levels/level#2");
		EngineHost.Wait(1f);
		EngineHost.Click("pre_level_puzzle_tablet/Play");
		for (int i = 0; i < 300 && Application.loadedLevelName != "LevelScene"; i++) EngineHost.Frame();
		// Starting the level spends one life and starts a full refill period.
		Assert.Equal(player.LifeSlots - 1, PlayerModel.Instance.player.lives);
		int refill = _server.State.RefillTime;
		Assert.InRange(ChronoModel.Instance.life_refill_time - ChronoModel.Instance.current_time, refill - 5, refill);
	}

	[Fact]
	public void TheSettingsButtonsOpenTheirPagesSwitchTheLanguageAndTheConsole()
	{
		PlayerOnMap(p => {});

		EngineHost.Click("Settings/Like");
		EngineHost.Click("Settings/Privacy");
		// Like and Privacy each open one URL.
		Assert.Equal(2, Application.openedURLs.Count);
		Assert.Contains("facebook.com", Application.openedURLs[0]);

		EngineHost.Click("Language/Change");
		EngineHost.Wait(1f);
		EngineHost.Click("language/germany");
		EngineHost.Wait(1f);
		// The language is stored under a key that includes app_version.
		Assert.Equal("de", PlayerPrefs.GetString("s_t_lang" + AppConfig.Instance.app_version));
		Assert.True(Shown("Settings/Language/germany"));

		EngineHost.Click("Settings/ConsoleSwitch");
		EngineHost.Click("Settings/ConsoleSwitch");
		Assert.Equal(1, PlayerPrefs.GetInt("console"));

		EngineHost.Click("Settings/Logout");
		// Logout shows the login popup and hides the settings.
		Assert.True(Shown("Pop ups panel/facebook_login"));
		Assert.False(Shown("UI Root (2D)/Settings"));
	}

	[Fact]
	public void MoreGamesLoadsThePromotion()
	{
		PlayerOnMap(p => {});

		EngineHost.Click("Settings/MoreGames");
		EngineHost.Wait(1f);
		Assert.Equal("Promo", EngineHost.LoadedScene);
	}
}
