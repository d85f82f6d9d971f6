/*
 * Builds the "Start" scene in code. A UI root holds the music, a hidden waiting veil, the pop-up
 * controller and the login screen, and a separate init-command object sits outside that root. One
 * WaitingManager is shared by the pop-up controller, the init command and the login. One music
 * source is shared by the command and the login. The login screen is wired up while hidden and
 * switched on last.
 */
using UnityEngine;

// The "Start" scene: the login screen (Login, RegisterUser), the init command with its remote managers, the wait veil,
// the loader capsule and the pop-up controller with its "connection_problem" panel.
public static class StartScene
{
	public static void Setup()
	{
		// Every object built below hangs off this root, except the init command.
		GameObject root = new GameObject("UI Root (2D)");
		root.AddComponent<UIRoot>();

		AudioSource music = SceneBuilder.Add<AudioSource>(root, "Music");
		music.clip = AppConfig.Instance.GetClipByName("music-start");

		WaitingManager waiting = SceneBuilder.AddInactive(root, "Waiting").AddComponent<WaitingManager>();
		waiting.back = SceneBuilder.Sprite(waiting.gameObject, "Back", "black").gameObject;
		SceneBuilder.Sprite(waiting.gameObject, "Spinner", "loading");

		GameObject pop_ups = SceneBuilder.Add(root, "Pop Ups Controller");
		PopUpsController pop_ups_controller = pop_ups.AddComponent<PopUpsController>();
		pop_ups_controller.Audio_Source = pop_ups.AddComponent<AudioSource>();
		pop_ups_controller.waiting = waiting;
		SceneBuilder.ConnectionProblem(pop_ups);

		// A null parent keeps the command outside the UI root, and the two remote managers sit on
		// the same object as the command.
		GameObject command_go = SceneBuilder.Add(null, "ApplicationInitCommand");
		command_go.AddComponent<RemoteManagerSimple>();
		command_go.AddComponent<RemoteManager>();
		ApplicationInitCommand command = command_go.AddComponent<ApplicationInitCommand>();
		command.wManager = waiting;
		command.music = music;

		GameObject login_go = SceneBuilder.AddInactive(root, "Login");
		Login login = login_go.AddComponent<Login>();
		login.command = command;
		login.pop_ups_controller_go = pop_ups;
		login.wManager = waiting;
		login.music = music;
		login.background = SceneBuilder.Add<UITexture>(login_go, "Background");
		// Six background textures, one per listed screen size, are handed to Login beside its
		// background texture; Login decides which of them is shown.
		login.iPad = SceneBuilder.Texture("iPad", 1024, 768);
		login.iPad3 = SceneBuilder.Texture("iPad3", 2048, 1536);
		login.iPhone45 = SceneBuilder.Texture("iPhone45", 1136, 640);
		login.android1200 = SceneBuilder.Texture("android1200", 1920, 1200);
		login.android800 = SceneBuilder.Texture("android800", 1280, 800);
		login.android640 = SceneBuilder.Texture("android640", 960, 640);
		UIFont font = SceneBuilder.Add<UIFont>(login_go, "Font");
		font.gameObject.AddComponent<DefSizeOfFont>();
		login.fonts = new UIFont[] { font };

		RegisterUser register_user = SceneBuilder.AddInactive(login_go, "RegisterUser").AddComponent<RegisterUser>();
		register_user.fb_register_go = SceneBuilder.Button(register_user.gameObject, "FbRegisterButton").gameObject;
		register_user.register_btn_go = SceneBuilder.Button(register_user.gameObject, "GuestButton").gameObject;
		register_user.coinsBonus = SceneBuilder.Sprite(register_user.gameObject, "CoinsBonus", "coins_bonus").gameObject;
		login.registerUser = register_user;

		login.login_txt = SceneBuilder.AddInactive(login_go, "LoginText").AddComponent<UILabel>();
		login.loaderCapsule = SceneBuilder.AddInactive(login_go, "LoaderCapsule").AddComponent<LoaderCapsuleManager>();
		login.loaderCapsule.bar = SceneBuilder.Sprite(login.loaderCapsule.gameObject, "Bar", "loader_bar");

		// Activated only after every field above is set, so Login's start-up code finds them
		// filled.
		login_go.SetActive(true);
	}
}
