using UnityEngine;

// The start: registers the scene setups with the engine stand-in and runs the player loop on "Start".
// An argument, if given, is the REST API's base address (the server stand-in's on another port).
public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0)
		{
			AppConfig.Instance.REST_API_BASE_URL = args[0];
		}
		RegisterScenes();
		EngineHost.Run(System.Console.In, System.Console.Out, "Start");
	}

	public static void RegisterScenes()
	{
		EngineHost.RegisterScene("Start", StartScene.Setup);
		EngineHost.RegisterScene("LevelScene", LevelScene.Setup);
		EngineHost.RegisterScene("MapScene", MapScene.Setup);
		EngineHost.RegisterScene("Promo", PromoScene.Setup);
		EngineHost.RegisterScene("PromoNoLives", PromoScene.SetupNoLives);
	}
}
