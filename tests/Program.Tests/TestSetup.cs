using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine stand-in is static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Ports
{
	// A port on this machine that nothing listens on, for a server a test starts.
	public static int Free()
	{
		// Port 0 lets the system pick a free loopback port. The listener is stopped so the caller
		// can bind that port itself.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}
}

// A game on one device, its scenes registered as the start registers them, against the game server's stand-in started in-process on a
// free port, with a fresh persistent data path.
public abstract class GameTest : IDisposable
{
	protected GameServer.Server _server;
	protected string _data_path;
	protected string _device;

	protected GameTest(string device)
	{
		_device = device;
		int port = Ports.Free();
		_server = new GameServer.Server();
		_server.Start(port);
		// A fresh persistent data path per test, so nothing cached carries over.
		_data_path = Path.Combine(Path.GetTempPath(), "atlantis-" + Guid.NewGuid().ToString("N"));
		EngineHost.PersistentDataPath = _data_path;
		EngineHost.DeviceId = device;
		// Each test starts as a guest unless it sets a Facebook id itself.
		Prime31.FacebookAndroid.userId = null;
		AppConfig.Instance.REST_API_BASE_URL = "http://localhost:" + port + "/api";
		Program.RegisterScenes();
	}

	public void Dispose()
	{
		_server.Stop();
		Prime31.FacebookAndroid.userId = null;
		Prime31.FacebookAndroid.friends = Prime31.FacebookAndroid.invitableFriends = Prime31.FacebookAndroid.pictureUrl = "";
		EngineHost.Reset();
	}

	// The game started again on the same device: the scene "Start" and its first second.
	protected static void StartGame()
	{
		EngineHost.Reset();
		EngineHost.LoadScene("Start");
		EngineHost.Frame();
		// Clearing LoadedScene after the first frame means it only shows a scene the game asks for
		// later, which NextScene relies on.
		EngineHost.LoadedScene = null;
		EngineHost.Wait(1f);
	}

	protected static string Screen() { return EngineHost.ScreenText(); }

	// The object (a whole path, its end or a name) is shown.
	protected static bool Shown(string path)
	{
		GameObject go = EngineHost.FindTarget(path);
		// activeInHierarchy is false when any parent is inactive, so a hidden panel's children
		// count as not shown.
		return go != null && go.activeInHierarchy;
	}

	protected static Deck Deck() { return UnityEngine.Object.FindObjectOfType<Deck>(); }

	// The slot's open card becomes one rank below the card, so that the card matches it there; then the card is played and the
	// seconds given pass.
	protected static void PlayOn(Slot slot, Card card, float seconds)
	{
		int rank = new CardOperations().IntForFace(card.getFace());
		// Rank 1 maps to CardValue(12), and any other rank r maps to CardValue(r - 2). For
		// example, 5 gives CardValue(3).
		slot.ChangeOpenCard(AppConfig.Instance.CardValue(rank == 1 ? 12 : rank - 2));
		Assert.True(EngineHost.Click(EngineHost.Path(card.gameObject)));
		EngineHost.Wait(seconds);
	}

	// A guest who played level 1 (the server's record then changes as the test says) starts again on the map.
	protected GameServer.Player PlayerOnMap(Action<GameServer.Player> change)
	{
		// Only the first call plays level 1 as a new guest. Later calls reuse the server's record.
		if (!_server.Players.ContainsKey(_device))
		{
			StartGame();
			EngineHost.Click("GuestButton");
			for (int i = 0; i < 600 && Application.loadedLevelName != "LevelScene"; i++) EngineHost.Frame();
			_server.Players[_device].HiScores[1] = 150;
			_server.Players[_device].Stars[1] = 2;
			// MaxLevel 2 unlocks level 2, which the tests click as "level#2".
			_server.Players[_device].MaxLevel = 2;
		}
		GameServer.Player player = _server.Players[_device];
		// The change is made on the server before the restart, so the game loads it during the
		// start.
		change(player);
		StartGame();
		EngineHost.Click("GuestButton");
		for (int i = 0; i < 600 && Application.loadedLevelName != "MapScene"; i++) EngineHost.Frame();
		EngineHost.Wait(3f);
		return player;
	}

	// That guest, who owns every area and has reached the level, starts it as the map's Play starts it; its pop-ups are closed.
	protected GameServer.Player StartLevel(int number)
	{
		GameServer.Player player = PlayerOnMap(p => { p.MaxLevel = number; p.AreasOwned.Add(2); p.AreasOwned.Add(3); });
		LevelModel.Instance.current_level = number;
		// levels_library is zero-based, so level n is index n - 1.
		LevelModel.Instance.level = AppModel.Instance.levels_library[number - 1];
		LevelModel.Instance.level.InitLevelData();
		PlayerModel.Instance.player.current_level = number;
		EngineHost.LoadScene("LevelScene");
		EngineHost.Wait(2f);
		// Closes whichever of the level's intro pop-ups are shown.
		foreach (string panel in new string[] { "tutorial", "task_panel" })
			if (Shown("Pop Ups Controller/" + panel)) EngineHost.Click("Pop Ups Controller/" + panel + "/Play");
		EngineHost.Wait(3f);
		return player;
	}
}
