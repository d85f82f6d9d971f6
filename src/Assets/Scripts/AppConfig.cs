/*
 * A single shared object that holds the game's settings, the values the server's init answer fills
 * in, and the card and item tables. It also measures the screen and keeps state shared between
 * scenes. Instance creates it on first use on its own GameObject that survives scene loads.
 * Creating it runs Awake, which measures the screen at once; Update measures again each frame
 * until screenHeight is non-zero. The static fields and lists can be read without Instance;
 * everything else goes through it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AppConfig : MonoBehaviour
{
	// Server: the REST API address is a setting (the start takes it from its command line); it outlives the object, which
	// FacebookController.FbLogout destroys. The stats address is on the same host. The gateway address comes from the init answer.
	private static string _rest_api_base_url = "http://localhost:8090/api";
	public string REST_API_BASE_URL { get { return _rest_api_base_url; } set { _rest_api_base_url = value; } }
	public string STATS_URL { get { return new Uri(REST_API_BASE_URL).GetLeftPart(UriPartial.Authority) + "/stats/"; } }
	/// <summary>
	/// Stays empty until the init answer sets it. HUDGame copies it into its RemoteManager when it
	/// first builds one, so that manager keeps whatever value it had then.
	/// </summary>
	public string GATEWAY_URL = string.Empty;
	public string RESOURCES_PART_URL = "/resources";
	public string API_SECRET = "atlantis-local-secret";
	public static string livesXpromoUrl = string.Empty;

	/// <summary>
	/// Requests name a service first and then one of its methods. For example, HUDGame pairs
	/// STORE_SERVICE with PURCHASE_ITEMS_METHOD or REMOVE_ITEMS_METHOD.
	/// </summary>
	public string INIT_SERVICE = "InitService";
	public string GAME_METHOD = "getGameData";
	public string LIVE_SERVICE = "LiveService";
	public string REMOVE_LIFE_METHOD = "removeLife";
	public string GET_LIVES_METHOD = "getLives";
	public string STORE_SERVICE = "StoreService";
	public string PURCHASE_ITEMS_METHOD = "purchaseItems";
	public string REMOVE_ITEMS_METHOD = "removeItems";
	public string ADD_CASH_COINS_METHOD = "addCashCoins";
	public string CLAIM_AREA_METHOD = "claimArea";
	public string USER_SERVICE = "UserService";
	public string SAVE_USER_DATA_METHOD = "saveUserData";

	public string app_version = "1.0";
	// The store SKU is PRODUCT_ID + the package id: the shops and AppModel read the id back after the SKU's last ".".
	public string PRODUCT_ID = "com.solitaireatlantis.package.";
	public string SUPPORT_EMAIL = string.Empty;
	public string FACEBOOK_PAGE_ID = string.Empty;
	public string LEVELS_VERSION = string.Empty;
	public string LEVEL_BATCHING_RELEASEDATE = string.Empty;
	public string notification_title = string.Empty;
	public string notification_description = string.Empty;

	// Filled from the init answer's config.
	public int CASH_VALUE;
	public int FRIEND_VALUE;
	public int JOKER_BONUS;
	public int LONGEST_STREAK_CARD_BONUS;
	public int PERFECT_GAME_BONUS;
	public int POINTS_UNIT;
	public double POINTS_COEFFICIENT;
	public double POINTS_STEP;
	public int STREAK_BONUS_COINS_QUANTITY;
	public int STREAK_BONUS_COUNT;
	public int LIFE_REFILL_TIME;
	public int POWERUP_BONUS;
	public int DAILY_BONUS;
	public int DAY_COINS_BONUS;
	public int DAY_CASH_BONUS;
	public int LIKES_START;
	public int LIKES_STEP;
	public int PROMO_LEVELS_DELTA;
	public int LEVEL_BATCHING_MAX;
	/// <summary>
	/// Static, unlike the other config values, so the value is shared and survives a new Instance.
	/// </summary>
	public static int END_EXTRA_CARDS_VALUE;
	public static int END_EXTRA_TIME_VALUE;
	public bool GIFT_LIFE_ALLOWED = false;
	/// <summary>
	/// Gifts.Accept indexes both dictionaries directly by the gift label. Every label it accepts
	/// must therefore be a key in both, or the lookup throws KeyNotFoundException.
	/// </summary>
	public Dictionary<string, int> giftsCooldowns = new Dictionary<string, int>();
	public Dictionary<string, int> giftsMaxQnt = new Dictionary<string, int>();
	public List<TreasureVO> TREASURES = new List<TreasureVO>();
	/// <summary>
	/// Keyed by level number. FerryFriendHelper reads the entry for LevelModel.current_level.
	/// </summary>
	public Dictionary<int, bool> INVITE_DISPLAY = new Dictionary<int, bool>();
	public Dictionary<int, int> TUTORIALS = new Dictionary<int, int>();
	public Dictionary<int, FriendHelperVO> FRIEND_HELPER = new Dictionary<int, FriendHelperVO>();

	// Game rules.
	public int STREAK_MULTIPLIER_BORDER = 10;
	/// <summary>
	/// Card.StartAnimation uses this as the time of each card's tween to its place.
	/// </summary>
	public float Start_single_card_animation_duration = 0.3f;
	public float Start_table_animation_duration = 1.5f;

	// Gift labels (keys of giftsCooldowns and giftsMaxQnt).
	public string GIFT_LIFE = "life";
	public string GIFT_DWARF = "dwarf";
	public string GIFT_ELF = "elf";
	public string GIFT_WIZARD = "wizard";

	// Item ids (keys of AppModel.items_library).
	public static string BOOST_EXTRA_CARDS = "extra_cards";
	public static string BOOST_EXTRA_JOKER = "extra_joker";
	public static string BOOST_SAVE_CARD = "save_card";
	public static string BOOST_WILD_CARD = "wild_card";
	public static string BOOST_EXTRA_TIME = "extra_time";
	public static string BOOST_HIGHLIGHT_DECK = "highlight_deck";
	public static string BOOST_UNDO = "undo";
	public static string BOOST_HIGHLIGHT_MATCHED = "highlight_matched";
	public static string BOOST_UNLOCK_ALL_SLOTES = "unlock_all_slotes";
	public static string BOOST_START_WITH_JOKER = "start_with_joker";
	public static string BOOST_ADD_JOKERS = "add_jokers";
	public static string BOOST_ADD_CARDS_AND_JOKERS = "add_cards_and_joker";
	public static string BOOST_SEE_DECK_CARDS = "see_deck_cards";
	public static string BOOST_DECK_JOKER = "deck_joker";
	public static string BOOST_WIZARD = "change_open_card";
	public static string BOOST_GOBLIN = "show_x_cards";
	public static string BOOST_DWARF = "strike_cards";
	public static string BOOST_ELF = "remove_selected_card";
	public static string BOOST_TAKE_AWAY_CARDS = "take_away_cards";
	public static string BOOST_ANTI_GOBLIN = "anti_goblin";
	public static string BOOST_CURE_ALL_COBEWEB = "unravel_double_play_cards";
	public static string BOOST_CURE_ALL_FROZEN = "cure_all_frozen";
	public static string BOOST_CURE_ALL_WAX = "unlock_cards";
	public static string BOOST_CURE_ALL_SAND = "cure_all_sand";
	public static string BOOST_CURE_ALL_INFECTED = "cure_all_infected";
	public static string BOOST_CURE_ALL_WOOD = "cure_all_wood";
	public static string END_BOOST_EXTRA_CARDS = "end_extra_cards";
	public static string END_BOOST_EXTRA_TIME = "end_extra_time";
	public static string UNDO_MOVE = "undo_move";
	public string BOOSTER_COINS = "double_coins";
	public string FRIEND_BOOST_EXTRA_CARDS = "friend_extra_cards";
	/// <summary>
	/// Both lists are filled when the class is first initialised. Giving BOOST_UNDO or the other
	/// ids a new value afterwards does not change what the lists hold.
	/// </summary>
	public static List<string> PUZZLE_PERMANENT_BOOSTERS = new List<string>() {BOOST_HIGHLIGHT_DECK, BOOST_UNDO, BOOST_HIGHLIGHT_MATCHED};
	public static List<string> BLITZ_PERMANENT_BOOSTERS = new List<string>() {BOOST_HIGHLIGHT_DECK, BOOST_UNDO, BOOST_HIGHLIGHT_MATCHED};
	public static List<string> WILD_CARDS = new List<string>() {"wild_card_1", "wild_card_2", "wild_card_3", "wild_card_4", "wild_card_5", "wild_card_6", "wild_card_7", "wild_card_8", "wild_card_9", "wild_card_10", "wild_card_11", "wild_card_12", "wild_card_13"};
	/// <summary>
	/// Index 0 to 12 gives "A" to "K". CardOperations.IntForFace turns a face back into its index
	/// plus 1, so "A" is 1 and "K" is 13.
	/// </summary>
	private static string[] _card_values = new string[] {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};

	// Layout, measured from the screen (screenHeight 0 = not measured yet: measured again on the next frame).
	public int screenWidth;
	public int screenHeight;
	public float pixelSize = 1f;
	public float multy = 1f;
	public float dialogsResolution = 640f;
	public float dialogsMulty = 1f;
	/// <summary>
	/// Always set to the same value as dialogsMulty in MeasureScreen.
	/// </summary>
	public float fb_to_mobile_pixel_factor = 1f;
	public float card_width = 70f;
	public float card_height = 96f;
	public float TABLE_HEIGHT = 320f;
	public float ROW_DISTANCE = 40f;
	public float BLITZ_LINES_FACTOR = 0.3f;
	public int MAX_CARDS_PER_ROW = 12;

	// State shared between scenes.
	public Login loginManager;
	public PopUpsControllerBase popupsController;
	public GiftsButtonManager giftsButton;
	public bool fontsAreReady = false;
	public bool mapFirstLoad = true;
	public bool timeConsoleEnabled = false;
	public float stoppedMusic;

	private static AppConfig _instance;
	/// <summary>
	/// Lazily created. A scene that starts without an AppConfig gets one on the first read.
	/// </summary>
	public static AppConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AppConfig");
				// Keeps the object, and the measured layout, through scene loads.
				// FacebookController.FbLogout is the documented place where it is destroyed.
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AppConfig>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		MeasureScreen();
	}

	void Update()
	{
		// screenHeight is 0 while the screen reports no size yet. The measurement is retried every
		// frame until it is non-zero.
		if (screenHeight == 0)
		{
			MeasureScreen();
		}
	}

	// Screens of 1080 pixels and more are drawn with half-size pixels; dialogs are drawn for a 640 units high screen.
	private void MeasureScreen()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		// For example, a 1080 high screen gives pixelSize 0.5, multy 540 and dialogsMulty 540/640
		// = 0.84375. A 720 high screen gives pixelSize 1, multy 720 and dialogsMulty 1.125.
		pixelSize = Screen.height >= 1080 ? 0.5f : 1f;
		multy = Screen.height * pixelSize;
		dialogsMulty = multy / dialogsResolution;
		fb_to_mobile_pixel_factor = dialogsMulty;
	}

	public AudioClip GetClipByName(string name)
	{
		// Loads from a Resources "Sounds" folder. The "as" cast gives null when no AudioClip of
		// that name exists.
		return Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip;
	}

	public string Md5Sum(string strToEncrypt)
	{
		return Ucss.Common.Md5Sum(strToEncrypt);
	}

	public string CardValue(int index)
	{
		// Throws IndexOutOfRangeException for an index outside 0 to 12.
		return _card_values[index];
	}

	public void UnSetNotifications()
	{
		// Local notifications are not scheduled on this host: there is nothing to cancel.
	}

	// Shows the on-screen console on "UI Root (2D)" if the player switched it on (pref "console").
	public void Console()
	{
		GameObject go = GameObject.Find("UI Root (2D)");
		if (go == null)
		{
			return;
		}
		global::Console console = go.GetComponent<global::Console>();
		if (console != null)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so the console stays off until the
			// pref is set to 1.
			console.enabled = PlayerPrefs.GetInt("console") == 1;
		}
	}

	public void ShowTimeLog()
	{
		// Writes the frame clock only when timeConsoleEnabled is set; otherwise it does nothing.
		if (timeConsoleEnabled)
		{
			Debug.Log("[time] " + Time.time);
		}
	}
}
