// Job R1: the cross-promotion scenes "Promo" and "PromoNoLives", reached from the map by a returning guest, against the game server's
// stand-in started in-process; the game listed is the one of the server's cross-promotion answer.
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PromoSceneTests : GameTest
{
	const string Device = "promo-device";
	/// <summary>
	/// Path of the listed game's clone in the promotion grid.
	/// </summary>
	const string Game = "PromotionPanel/Container/Panel/Grid/game(Clone)";

	public PromoSceneTests() : base(Device) {}

	string Answer(string key) { return (string)_server.State.Xpromo["android"][key]; }

	[Fact]
	public void PromoListsTheGamesOpensTheCentredOneAndClosesToTheMap()
	{
		PlayerOnMap(p => {});
		EngineHost.Click("Settings/MoreGames");
		EngineHost.Wait(2f);
		Assert.Equal("Promo", Application.loadedLevelName);
		Assert.Contains(Game + "/Name \"" + Answer("game_name") + "\"", EngineHost.ScreenText());

		EngineHost.Click(Game);
		EngineHost.Frame();
		// The only URL opened is the market link built from the answer's game name, and one frame
		// later the map is loaded again.
		Assert.Equal(new[] { "market://details?id=" + Answer("game_name") }, Application.openedURLs);
		Assert.Equal("MapScene", Application.loadedLevelName);

		EngineHost.Wait(3f);
		EngineHost.Click("Settings/MoreGames");
		EngineHost.Wait(2f);
		EngineHost.Click("PromotionPanel/Container/Close");
		EngineHost.Frame();
		// Closing returns to the map, and openedURLs still holds only the link from the first
		// visit.
		Assert.Equal("MapScene", Application.loadedLevelName);
		Assert.Single(Application.openedURLs);
	}

	[Fact]
	public void PromoNoLivesPreselectsTheAnswersGameAndShowsItsText()
	{
		// With no lives left, clicking a level opens the life shop, and closing that shop leads to
		// "PromoNoLives".
		PlayerOnMap(p => { p.Lives = 0; p.LivesTime = _server.State.Now; });
		EngineHost.Click("Levels/level#2");
		EngineHost.Wait(1f);
		EngineHost.Click("life/Close");
		EngineHost.Wait(2f);
		Assert.Equal("PromoNoLives", Application.loadedLevelName);

		GamePromotionView game = EngineHost.FindTarget(Game).GetComponent<GamePromotionView>();
		// The game view's data id is the answer's game name, and that game starts out selected.
		Assert.Equal(Answer("game_name"), game.Data.Id);
		Assert.True(game.IsSelected);
		Assert.Contains("PromotionPanel/Container/TitleText \"" + Answer("text") + "\"", EngineHost.ScreenText());
	}
}
