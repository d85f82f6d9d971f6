/*
 * Drives the start-up login screen. Awake restores sound, music and language choices from
 * PlayerPrefs, then starts two coroutines: one sizes the background and fonts, the other decides
 * how to sign in. Sign-in goes either through Facebook (FbLogin, then OnFacebookUserAuthenticated
 * or OnLoginFailed) or as a guest (RegisterAsGuest). Both paths end by showing the loading text
 * and starting the shared ApplicationInitCommand. Every PlayerPrefs key gets
 * AppConfig.Instance.app_version appended, so values stored under another version are not read.
 * The stored "guest" type later makes a Facebook login merge instead of starting fresh.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Amf;
using Prime31;

public class Login : MonoBehaviour
{

	public ApplicationInitCommand command;
	public GameObject pop_ups_controller_go;
	public RegisterUser registerUser;
	public UILabel login_txt;
	public WaitingManager wManager;
	public UITexture background;
	public Texture iPad;
	public Texture iPad3;
	public Texture iPhone45;
	public Texture android1200;
	public Texture android800;
	public Texture android640;
	public UIFont[] fonts;
	public LoaderCapsuleManager loaderCapsule;

	public AudioSource music;
	
	/// <summary>
	/// Registers this component in AppConfig before any coroutine runs, so other code can reach the
	/// login manager from the first frame.
	/// </summary>
	private void Awake ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		AppConfig.Instance.loginManager = this;
		AppConfig.Instance.mapFirstLoad = true;
		AppConfig.Instance.UnSetNotifications();
		
		string soundStr = PlayerPrefs.GetString("s_t_sound" + AppConfig.Instance.app_version);
		string musicStr = PlayerPrefs.GetString("s_t_music" + AppConfig.Instance.app_version);
		
		
		// Sound and music default to on; only a stored value of exactly "off" turns them off, so a
		// missing key leaves them enabled.
		AppModel.Instance.Sound = true;
		AppModel.Instance.Music = true;
		if(soundStr == "off") AppModel.Instance.Sound=false;
		if(musicStr == "off") AppModel.Instance.Music=false;
		
		if(AppModel.Instance.Music){
			music.Play();
		}
		else{
			music.Stop();
		}
		
		string currLang = PlayerPrefs.GetString("s_t_lang" + AppConfig.Instance.app_version);
		// An empty string is what GetString returns for a missing key, so a first launch falls
		// back to the default language.
		if(currLang == string.Empty)
		{
			// There is no lang in cache
			TextUtil.Instance.current_language = TextUtil.Instance.default_language;
		}
		else
		{
			// Use lang which we currently have in cache
			TextUtil.Instance.current_language=currLang;
		}
				
		// Both coroutines wait for the end of the frame before acting, so they run after Awake and
		// the first frame's start-up rather than inside Awake.
		StartCoroutine(InitBackground());
		StartCoroutine(CheckInternetAndInit());
	}
	
	private IEnumerator CheckInternetAndInit() 
	{
		yield return new WaitForEndOfFrame();
		
		// Restores a saved identity only when the in-memory player has none yet, so an id that is
		// already set is not replaced by cached values.
		if(string.IsNullOrEmpty(PlayerModel.Instance.player.user_id) && PlayerPrefs.HasKey("s_t_user_id" + AppConfig.Instance.app_version)) 
		{
			PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
			PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);
		}
		
		// With a known user id, FbLogin is called with a null event, which skips the click sound
		// and the waiting fade-in; otherwise the register panel is shown.
		if(!string.IsNullOrEmpty(PlayerModel.Instance.player.user_id))
		{
			FbLogin(null);
		}
		else
		{
			if(registerUser.fb_icon != null)
				registerUser.fb_icon.notAllowPixelPerfect = true;
			NGUITools.SetActive(registerUser.gameObject, true);
		}
		
		// The button handlers are wired whichever branch ran above, so the panel's buttons work if
		// it is shown again later, for example after a failed login.
		ClickSender click_sender = registerUser.fb_register_go.GetComponent<ClickSender>();
		click_sender.SetLabel("Connect with Facebook", "");
		click_sender.MouseClick += FbLogin;
		
		click_sender = registerUser.register_btn_go.GetComponent<ClickSender>();
		click_sender.SetLabel("Play As Guest", "");		
		click_sender.MouseClick += RegisterAsGuest;
		
		// Automatic sign-in happens only when the language table has entries and either no user id
		// is known or the Facebook session is invalid. Inside that case a valid session still goes
		// through Facebook, and anything else falls back to guest play.
		if((string.IsNullOrEmpty(PlayerModel.Instance.player.user_id) || !Prime31.FacebookAndroid.isSessionValid()) && TextUtil.Instance.lang.Count > 0)
		{
			if(Prime31.FacebookAndroid.isSessionValid())
				FbLogin(null);
			else
				RegisterAsGuest(null);
		}
	}

	/// <summary>
	/// The first wait lets the background and fonts be set up after the first frame. The second
	/// wait moves the panel to its final offset only after that setup has happened.
	/// </summary>
	private IEnumerator InitBackground() 
	{
		yield return new WaitForEndOfFrame();
		SetBackground();
		PrepareFontsForResolution();

		yield return new WaitForEndOfFrame();
		// Example: with dialogsMulty of 2 the panel ends up at (0, 110, -10).
		transform.localPosition = new Vector3(0.0f, 55.0f, -5.0f) * AppConfig.Instance.dialogsMulty;
	}	

	/// <summary>
	/// Marks the player as a guest in memory and in PlayerPrefs, hides the choice buttons, shows
	/// the loading label and starts the init command.
	/// </summary>
	private void RegisterAsGuest (ClickSenderEvent cse)
	{
		pop_ups_controller_go.GetComponent<PopUpsController>().Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		
		AppModel.Instance.user_type = "guest";
		// This stored "guest" type is what OnFacebookUserAuthenticated checks later to choose a
		// merge over a fresh start.
		PlayerPrefs.SetString("s_t_type" + AppConfig.Instance.app_version, "guest");
		PlayerPrefs.SetString("s_t_device_id" + AppConfig.Instance.app_version, PlayerModel.Instance.device_id);	
		
		NGUITools.SetActive(registerUser.coinsBonus,false);
		NGUITools.SetActive(registerUser.fb_register_go, false);
		NGUITools.SetActive(registerUser.register_btn_go, false);
		NGUITools.SetActive(login_txt.gameObject, true);
		NGUITools.SetActive(loaderCapsule.gameObject, true);

		login_txt.text = "Loading...";
		login_txt.MakePixelPerfect();
		
		command.wManager = wManager;
		command.StartCommand();
	}
	
	/// <summary>
	/// Called from the button with a click event and from code with null. If the Facebook session
	/// is invalid, it subscribes the result handlers and starts an interactive login. If the
	/// session is valid, it reuses the cached id and name and goes straight to the authenticated
	/// path.
	/// </summary>
	private void FbLogin (ClickSenderEvent cse)
	{
		NGUITools.SetActive(registerUser.gameObject, false);
		
		// Only a real click plays the sound and fades the waiting screen in; programmatic calls
		// stay silent.
		if (cse != null)
		{
			pop_ups_controller_go.GetComponent<PopUpsController>().Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			wManager.FadeIn();
		}
		
		Prime31.FacebookAndroid.init(true);
		if(!Prime31.FacebookAndroid.isSessionValid())
		{
			Debug.Log("[Login] [FbLogin] FacebookAccess.isSessionValid() = FALSE");
			FacebookController.Instance.onUserAuthenticated += OnFacebookUserAuthenticated;
			FacebookController.Instance.onLoginFailed += OnLoginFailed;
			FacebookController.Instance.Login();
			
		}
		else
		{	
			// The session is already valid, so the cached id is copied into both
			// FacebookController and the player model before the authenticated path runs.
			FacebookController.Instance.UserId = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version); 
			PlayerModel.Instance.player.user_id = PlayerPrefs.GetString("s_t_user_id" + AppConfig.Instance.app_version);
			PlayerModel.Instance.player.username = PlayerPrefs.GetString("s_t_first_name" + AppConfig.Instance.app_version);
			
			// Passing false skips the waiting fade-out in OnFacebookUserAuthenticated.
			OnFacebookUserAuthenticated(false);
		}
	}
	
	/// <summary>
	/// Unsubscribes both handlers so a later attempt does not stack duplicates, shows the register
	/// panel again and hides the waiting screen. The connection-problem popup appears only for a
	/// non-null error that starts with "URL"; other errors just return to the panel.
	/// </summary>
	void OnLoginFailed(string error) 
	{
		Debug.Log("[Login][OnLoginFailed] error = " + error);
		
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;
		
		NGUITools.SetActive(registerUser.gameObject, true);
		wManager.FadeOut(0.040f);
		if(error != null && error.StartsWith("URL"))
			pop_ups_controller_go.GetComponent<PopUpsController>().ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Both handlers are removed first, so a single login raises this path once. The id and first
	/// name are then written back to PlayerPrefs, which is where the next launch restores them from
	/// in CheckInternetAndInit.
	/// </summary>
	void OnFacebookUserAuthenticated(bool hideLoader = true)
	{
		Debug.Log("[Login][OnFacebookUserAuthenticated] hideLoader = " + hideLoader);
		
		FacebookController.Instance.onUserAuthenticated -= OnFacebookUserAuthenticated;
		FacebookController.Instance.onLoginFailed -= OnLoginFailed;

		if(hideLoader) wManager.FadeOut(0.040f);
		
		PlayerPrefs.SetString("s_t_user_id" + AppConfig.Instance.app_version, PlayerModel.Instance.player.user_id);
		PlayerPrefs.SetString("s_t_first_name" + AppConfig.Instance.app_version, PlayerModel.Instance.player.username);
		
		PlayerModel.Instance.fb_token = FacebookController.Instance.GetAccessToken();
		AppModel.Instance.user_type="fb";
		
		NGUITools.SetActive(registerUser.coinsBonus, false);
		NGUITools.SetActive(registerUser.fb_register_go, false);
		NGUITools.SetActive(registerUser.register_btn_go, false);
		NGUITools.SetActive(login_txt.gameObject, true);
		NGUITools.SetActive(loaderCapsule.gameObject, true);
		
		login_txt.text = "Loading...";
		login_txt.MakePixelPerfect();
		
		command.wManager = wManager;
		// A stored "guest" type means this device played as a guest before, so the command is
		// asked to merge; any other stored value or none starts a normal init.
		if(PlayerPrefs.HasKey("s_t_type" + AppConfig.Instance.app_version) && PlayerPrefs.GetString("s_t_type" + AppConfig.Instance.app_version) == "guest")
		{
			Debug.Log("[Login][OnFacebookUserAuthenticated] do merge");
			command.StartCommandMerge();
		}
		else
		{
			Debug.Log("[Login][OnFacebookUserAuthenticated] call command.StartCommand()");
			command.StartCommand();
		}
	}
	
	/// <summary>
	/// Picks the login background for the device name reported by retinaProAtlasController and
	/// scales it. iPad variants stretch to the full screen. The phone and Android cases scale by
	/// screen height over texture height, which keeps the aspect ratio.
	/// </summary>
	private void SetBackground ()
	{
		float mult = -1.0f;
		Debug.LogWarning("[SetBackground] realDeviceName = " + retinaProAtlasController.realDeviceName);
		
		switch(retinaProAtlasController.realDeviceName)
		{
			case "iPhone@2x":
				background.mainTexture = iPhone45;
				// Example: with screenHeight 1136 and a texture 1136 high, mult is 1, and it is
				// then multiplied by pixelSize.
				mult = (float)AppConfig.Instance.screenHeight / background.mainTexture.height;
				mult *= AppConfig.Instance.pixelSize;
				background.transform.localScale = new Vector3(background.mainTexture.width * mult, background.mainTexture.height * mult, 1.0f);	
				break;
			
			case "iPad":	
				background.mainTexture = iPad;
				background.transform.localScale = new Vector3(Screen.width * AppConfig.Instance.pixelSize, Screen.height * AppConfig.Instance.pixelSize, 1.0f);	
				break;
			case "iPad@2x":	
				background.mainTexture = iPad3;
				background.transform.localScale = new Vector3(Screen.width * AppConfig.Instance.pixelSize, Screen.height * AppConfig.Instance.pixelSize, 1.0f);	
				break;

			case "android640"://HVGA
				background.mainTexture = android640;
				mult = (float)AppConfig.Instance.screenHeight / background.mainTexture.height;
				background.transform.localScale = new Vector3(background.mainTexture.width * mult, background.mainTexture.height * mult, 1.0f);	
				break;
			case "android800":
				background.mainTexture = android800;
				mult = (float)AppConfig.Instance.screenHeight / background.mainTexture.height;
				background.transform.localScale = new Vector3(background.mainTexture.width * mult, background.mainTexture.height * mult, 1.0f);
				break;
			case "android1200":	
				background.mainTexture = android1200;
				mult = (float)AppConfig.Instance.screenHeight / background.mainTexture.height;
				background.transform.localScale = new Vector3(background.mainTexture.width * mult, background.mainTexture.height * mult, 1.0f);
				// Only this Android case applies pixelSize as an extra factor, and only when it is
				// positive.
				if(AppConfig.Instance.pixelSize > 0)
					background.transform.localScale *= AppConfig.Instance.pixelSize;
				break;
			// Unknown devices keep the current texture and fit it to the screen height. Example: a
			// 1024x768 texture on a 1080-high screen gives width 1024*1080/768 = 1440, and the 0.5
			// factor for heights of 1080 or more makes the scale (720, 540, 1).
			default:
				float scale = 1.0f;
				if(Screen.height >= 1080)
					scale = 0.5f;
				float width = background.mainTexture.width * ((float)Screen.height / background.mainTexture.height);
				background.transform.localScale = new Vector3(width, Screen.height, 1.0f) * scale;
				break;
		}
	}
	
	/// <summary>
	/// Resizes each dynamic font from the base size in its DefSizeOfFont component. The sizes are
	/// scaled by the resolution ratio and by a smaller factor for German, Portuguese, French or
	/// Greek, whose text runs longer. fontsAreReady is set only after every font has been updated.
	/// </summary>
	private void PrepareFontsForResolution()
	{
		float mult = AppConfig.Instance.multy / AppConfig.Instance.dialogsResolution;
		string lang = TextUtil.Instance.current_language;
		if(lang == "de")
		{
			mult = mult * 0.9f;
		}
		if(lang == "pt")
		{
			mult = mult * 0.85f;
		}
		if(lang == "fr")
		{
			mult = mult * 0.8f;
		}
		if(lang == "el")
		{
			mult = mult * 0.8f;
		}
		for(int i = 0; i < fonts.Length; i++)
		{
			// Example: base size 30, mult 1 and language "fr" give Mathf.RoundToInt(30 * 0.8) =
			// 24.
			fonts[i].dynamicFontSize = Mathf.RoundToInt(fonts[i].GetComponent<DefSizeOfFont>().size * mult);
			fonts[i].pixelSize = AppConfig.Instance.pixelSize;
		}
		AppConfig.Instance.fontsAreReady = true;
	}
}
