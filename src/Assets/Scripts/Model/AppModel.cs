/*
 * Holds app-wide game state in a lazily created singleton that survives scene loads: level, area
 * and package data, store data, sound and music settings, and a DataUpdate event for listeners. It
 * downloads missing map and level background images one file at a time into persistent storage.
 * The shared downloadSourceType and downloadSourceName fields tell SaveBytes where the returned
 * bytes belong, and listeners are told through backgroundUpdate. It also posts gameplay and error
 * statistics to the stats server, queries the Google billing inventory and consumes owned
 * purchases, and verifies payments through a REST call that credits coins or cash by package id.
 * CardProperties is a serializable record of one card's position and status flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit.MiniJSON;
using System;
using System.IO;
using Ucss;
using Prime31;

public class AppModel : MonoBehaviour
{
	public bool try_again = false;
	public bool is_bonus = false;
	public int consecutive_days = 0;

	/// <summary>
	/// Compared against "fb" in SendStats_error and against "guest" in VerifyPayment to choose
	/// which user identity is sent.
	/// </summary>
	public string user_type = "";

	public List<LevelVO> levels_library = new List<LevelVO>();
	public List<AreaVO> areas_library = new List<AreaVO>();
	/// <summary>
	/// Store packages; their numeric id is used to build store SKUs and is mapped to server_id and
	/// currency by the lookup helpers below.
	/// </summary>
	public List<PackageVO> packages = new List<PackageVO>();

	public List<GooglePurchase> google_purchases = new List<GooglePurchase>();
	public List<GoogleSkuInfo> google_sku_info = new List<GoogleSkuInfo>();
	public Dictionary<string, ItemVO> items_library = new Dictionary<string, ItemVO>();

	public delegate void WorldUpdate(GameEventArgs gea);
	public event WorldUpdate DataUpdate;

	public event EventHandler backgroundUpdate;

	[HideInInspector]
	private List<string> _skus = new List<string>(); 

	private string deviceName;
	/// <summary>
	/// Shared download state: each request sets these before starting, and SaveBytes or
	/// SaveBackgroundPicture reads them later to build the save path, so only one background
	/// download can be in flight at a time.
	/// </summary>
	private string downloadSourceType;
	private string downloadSourceName;

	/// <summary>
	/// Retry counter shared by both billing failure handlers, so together they re-run init at most
	/// 30 times.
	/// </summary>
	private int _query_inventory_tries = 0;
	private PopUpsController _pop_ups_controller;
	private string _currentSku;

	private static AppModel _instance;
	public static AppModel Instance
	{
		get
		{
			// First access creates a new GameObject with this component and marks it
			// DontDestroyOnLoad, so later scenes reuse the same instance.
			if (_instance == null)
			{
				GameObject go = new GameObject("AppModel");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AppModel>();
			}
			return _instance;
		}
	}

	public static bool isKindle {
		get 
		{
			// The device model is lower-cased first, so the prefix test ignores case.
			return (SystemInfo.deviceModel).ToString ().ToLower ().StartsWith ("amazon kf");
		}
	}
	
	private bool _sound = true;
	private bool _music = true;

	/// <summary>
	/// Inclusive upper bound of the map background loop, which starts at index 3.
	/// </summary>
	private int mapBackroundCount = 27;

	public void CheckBackground() {
		StartCoroutine (this.InitBackgroundsDownloader ());
	}

	public string ProductStoreIdToServerId(string product_id) {
		// int.Parse throws on a non-numeric id; a numeric id with no matching package is reported
		// to the stats server and yields "0".
		int int_variable = int.Parse (product_id);
		for (int i = 0; i < packages.Count; i++) {
			if (packages[i].id == int_variable) {
				return packages[i].server_id.ToString ();
			}
		}
		Instance.SendStats_error ("ProductStoreIdToServerId", "Cannot find [product store id] in packages by product_id [" + product_id + "]");
		return "0";
	}

	private IEnumerator InitBackgroundsDownloader() {
		// Polls once per frame end until the screen height is known and fonts are ready, because
		// the device name used in the download paths depends on that setup.
		while (AppConfig.Instance.screenHeight == 0 || !AppConfig.Instance.fontsAreReady) {
			yield return new WaitForEndOfFrame();
		}
		this.GetBackgroundIfNeeded ();
	}

	public void GetBackgroundIfNeeded() {
		string currentDeviceName = retinaProAtlasController.realDeviceName;
		// Also sets the shared source type, so a later SaveBytes call files the image under the
		// map folder.
		downloadSourceType = "MapBackgrounds_03_2015";

		string bgDownloadingUrl = AppConfig.Instance.GATEWAY_URL.Replace ("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + downloadSourceType + "/" + WWW.EscapeURL (currentDeviceName) + "/";
		// Names map03 to map27: indices 7, 11, 16, 20 and 24 get an underscore suffix
		// (map07_.jpg), other indices below 10 are zero-padded (3 gives map03.jpg), and the rest
		// are plain (12 gives map12.jpg).
		for (int i = 3; i <= this.mapBackroundCount; i++) {
			if (i == 7) {
				this.downloadSourceName = "map07_.jpg";
			} else if (i == 11) {
				this.downloadSourceName = "map11_.jpg";
			} else if (i == 16) {
				this.downloadSourceName = "map16_.jpg";
			} else if (i == 20) {
				this.downloadSourceName = "map20_.jpg";
			} else if (i == 24) {
				this.downloadSourceName = "map24_.jpg";
			} else if (i < 10) {
				this.downloadSourceName = "map0" + i.ToString() + ".jpg";
			} else {
				this.downloadSourceName = "map" + i.ToString() + ".jpg";
			}

			string pathInPersistentData = Application.persistentDataPath;
			string pathDestination = Path.Combine (pathInPersistentData, downloadSourceType);
			pathDestination = Path.Combine (pathDestination, currentDeviceName);
			pathDestination = Path.Combine (pathDestination, this.downloadSourceName);
			if (!File.Exists (pathDestination)) {
				// The ready flag is cleared as soon as any file is missing and is set again only
				// when a full pass finds every file present.
				PlayerPrefs.SetInt ("map_backgrounds_ready_06_2018", 0);

				string tempImageLink = bgDownloadingUrl + this.downloadSourceName;
				try {
					Debug.LogWarning("[AppModel] [GetBackgroundIfNeeded] load: " + tempImageLink);
					WWWSingleton.Instance.RunRequestGetBytes (tempImageLink, new EventHandlerWWWBytes (this.SaveBytes));
				} catch (Exception ex) {
					Debug.LogWarning ("[AppModel] [GetBackgroundIfNeeded] Error. Image [" + tempImageLink + "] not downloaded. Error message: " + ex.Message);
				}
				// Only the first missing file is requested; SaveBytes calls this method again to
				// fetch the next one, but only while the player's max_level is above 20.
				return;
			}
		}
		// Reached only when every map file already exists on disk.
		PlayerPrefs.SetInt ("map_backgrounds_ready_06_2018", 1);
		if (this.backgroundUpdate != null) { 
			this.backgroundUpdate();
		}
	}

    public void GetLevelBackgroundIfNeeded(int levelId = 0, int zoneId = 0)
    {
        string pathInPersistentData;
        string pathDestination;
        int zoneNumber = 0;
        string currentDeviceName = retinaProAtlasController.realDeviceName;
        this.downloadSourceType = "LevelsBackgrounds";
        string bgDownloadingUrl = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + this.downloadSourceType + "/" + WWW.EscapeURL(currentDeviceName) + "/";
        if (levelId > 0)
        {
            // Level ids are shifted by one before the zone test: levelId 10 becomes 11, which is a
            // multiple of 11, so zoneNumber = 11/11 + 1 = 2; levelId 21 becomes 22, giving zone 3.
            levelId++;
            if ((levelId % 11) == 0)
            {
                zoneNumber = levelId / 11;
                zoneNumber++;
            }
            // Ids that do not land on a multiple of 11 leave zoneNumber at 0, so for example
            // levelId 5 (shifted to 6) falls back to the map background download instead.
            if (zoneNumber < 2)
            {
                this.GetBackgroundIfNeeded();
                return;
            }
        }
        else
        {
            if (zoneId <= 0)
            {
                // With neither a level nor a zone given, zones 2 to 20 are scanned and only the
                // first missing image is requested; SaveBytes does not continue this scan, so each
                // call fetches at most one file.
                for (int i = 2; i <= 20; i++)
                {
                    this.downloadSourceName = "zone-" + i + ".jpg";
                    pathInPersistentData = Application.persistentDataPath;
                    pathDestination = Path.Combine(pathInPersistentData, this.downloadSourceType);
                    pathDestination = Path.Combine(pathDestination, currentDeviceName);
                    pathDestination = Path.Combine(pathDestination, this.downloadSourceName);
                    if (!File.Exists(pathDestination))
                    {
                        string tempImageLink = bgDownloadingUrl + this.downloadSourceName;
                        try
                        {
                            WWWSingleton.Instance.RunRequestGetBytes(tempImageLink, new EventHandlerWWWBytes(this.SaveBytes));
                        }
                        catch (Exception exception)
                        {
                            Debug.LogWarning("[AppModel] [GetLevelBackgroundIfNeeded] Error. Image [" + tempImageLink + "] not downloaded. Error message: " + exception.Message);
                        }
                        return;
                    }
                }
                // Set only when all of zones 2 to 20 are already on disk.
                PlayerPrefs.SetInt("level_backfrounds_ready", 1);
                return;
            }
            zoneNumber = zoneId;
        }
        // High zone numbers are folded back onto existing image numbers: 69 to 90 subtract 38 (75
        // gives 37), 91 to 110 subtract 58 (100 gives 42), and above 110 subtract 78 (111 gives
        // 33).
        if ((zoneNumber > 68) && (zoneNumber < 91))
        {
            zoneNumber -= 38;
        }
        else if ((zoneNumber > 90) && (zoneNumber < 111))
        {
            zoneNumber -= 58;
        }
        else if (zoneNumber > 110)
        {
            zoneNumber -= 78;
        }
        this.downloadSourceName = "zone-" + zoneNumber + ".jpg";
        pathInPersistentData = Application.persistentDataPath;
        pathDestination = Path.Combine(pathInPersistentData, this.downloadSourceType);
        pathDestination = Path.Combine(pathDestination, currentDeviceName);
        pathDestination = Path.Combine(pathDestination, this.downloadSourceName);
        // No ready flag is written on this path; an existing file simply means no request is made.
        if (!File.Exists(pathDestination))
        {
            string zoneImageLink = bgDownloadingUrl + this.downloadSourceName;
            try
            {
                WWWSingleton.Instance.RunRequestGetBytes(zoneImageLink, new EventHandlerWWWBytes(this.SaveBytes));
            }
            catch (Exception exception)
            {
                Debug.LogWarning("[AppModel] [GetLevelBackgroundIfNeeded] Error. Image [" + zoneImageLink + "] not downloaded. Error message: " + exception.Message);
            }
        }
    }

	/// <summary>
	/// Writes to the path built from the shared source fields as they are at callback time,
	/// creating the type and device folders if they are missing.
	/// </summary>
	public void SaveBytes(byte[] bytes) {
		string currentDeviceName = retinaProAtlasController.realDeviceName;

		string pathInPersistentData = Application.persistentDataPath;
		string pathDestination = Path.Combine (pathInPersistentData, this.downloadSourceType);
		if (!Directory.Exists (pathDestination)) {
			Directory.CreateDirectory (pathDestination);
		}
		pathDestination = Path.Combine (pathDestination, currentDeviceName);
		if (!Directory.Exists (pathDestination)) {
			Directory.CreateDirectory (pathDestination);
		}
		
		pathDestination = Path.Combine (pathDestination, this.downloadSourceName);
		File.WriteAllBytes (pathDestination, bytes);

		// Continues the map download chain one file at a time; below max_level 21 only one missing
		// map file is fetched per GetBackgroundIfNeeded call.
		if(downloadSourceType == "MapBackgrounds_03_2015" && PlayerModel.Instance.player.max_level > 20) {
			this.GetBackgroundIfNeeded ();
		}
		// Raised after every saved file, not only when the set is complete.
		if (this.backgroundUpdate != null) { 
			this.backgroundUpdate();
		}
	}

	/// <summary>
	/// Same path and follow-up logic as SaveBytes, but the texture is encoded to PNG before
	/// writing, whatever extension downloadSourceName carries.
	/// </summary>
	public void SaveBackgroundPicture(Texture2D texture) {
		string currentDeviceName = retinaProAtlasController.realDeviceName;

		string pathInPersistentData = Application.persistentDataPath;
		string pathDestination = Path.Combine (pathInPersistentData, this.downloadSourceType);
		if (!Directory.Exists (pathDestination)) {
			Directory.CreateDirectory (pathDestination);
		}
		pathDestination = Path.Combine (pathDestination, currentDeviceName);
		if (!Directory.Exists (pathDestination)) {
			Directory.CreateDirectory (pathDestination);
		}
		pathDestination = Path.Combine (pathDestination, this.downloadSourceName);
		File.WriteAllBytes (pathDestination, texture.EncodeToPNG ());

		if(downloadSourceType == "MapBackgrounds_03_2015" && PlayerModel.Instance.player.max_level > 20) {
			this.GetBackgroundIfNeeded ();
		}
		if (this.backgroundUpdate != null) { 
			this.backgroundUpdate();
		}

	}

	/// <summary>
	/// gea defaults to null, so listeners must handle a null argument.
	/// </summary>
	public void Updated(GameEventArgs gea = null)
	{
		if (DataUpdate != null) DataUpdate(gea);
	}

	/// <summary>
	/// Each setter saves "on" or "off" in PlayerPrefs under a key suffixed with the app version, so
	/// the stored value is tied to that version.
	/// </summary>
	public bool Sound { get { return _sound; } set { _sound = value; if (_sound) { PlayerPrefs.SetString("s_t_sound" + AppConfig.Instance.app_version, "on"); } else { PlayerPrefs.SetString("s_t_sound" + AppConfig.Instance.app_version, "off"); } } }
	public bool Music { get { return _music; } set { _music = value; if (_music) { PlayerPrefs.SetString("s_t_music" + AppConfig.Instance.app_version, "on"); } else { PlayerPrefs.SetString("s_t_music" + AppConfig.Instance.app_version, "off"); }} }
	
	#region Server Stats & Logs
	public void SendStats_post_helper(string helper_id, int level_id)
	{
		WWWForm sendData = new WWWForm ();
		// The helper id "undo" is sent to the server as "undo_it"; every other id is sent as
		// given.
		if (helper_id == "undo") {
			helper_id = "undo_it";
		}
		sendData.AddField ("helper_id", helper_id);
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_helper", sendData));
	}

	public void SendStats_post_helper_pre(string helper_id, int level_id)
	{
		WWWForm sendData = new WWWForm ();
		if (helper_id == "undo") {
			helper_id = "undo_it";
		}
		sendData.AddField ("helper_id", helper_id);
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_helper_pre", sendData));
	}

	public void SendStats_post_helper_perm(string helper_id)
	{
		WWWForm sendData = new WWWForm ();
		if (helper_id == "undo") {
			helper_id = "undo_it";
		}
		sendData.AddField ("helper_id", helper_id);
		StartCoroutine (this.SendStats ("post_helper_perm", sendData));
	}

	public void SendStats_post_level_fail(string fail_id, int level_id)
	{
		WWWForm sendData = new WWWForm ();
		sendData.AddField ("fail_id", fail_id);
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_level_fail", sendData));
	}

	public void SendStats_post_buy_bubbles(string buy_id, int level_id)
	{
		WWWForm sendData = new WWWForm ();
		sendData.AddField ("buy_id", buy_id);
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_buy_bubbles", sendData));
	}

	public void SendStats_post_stars_num(string stars_ach, int level_id)
	{
		WWWForm sendData = new WWWForm ();
		sendData.AddField ("stars_ach", stars_ach);
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_stars_num", sendData));
	}

	public void SendStats_post_bubble_delta(int num_bubbles, int is_buyer, int level_id, string stars_ach)
	{
		WWWForm sendData = new WWWForm ();
		sendData.AddField ("num_bubbles", num_bubbles);
		sendData.AddField ("is_buyer", is_buyer);
		sendData.AddField ("level_id", level_id);
		sendData.AddField ("stars_ach", stars_ach);
		StartCoroutine (this.SendStats ("post_bubble_delta", sendData));
	}

	public void SendStats_post_cages_fail(int num_cages, int level_id)
	{
		WWWForm sendData = new WWWForm ();
		sendData.AddField ("num_cages", num_cages);
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_cages_fail", sendData));
	}

	public void SendStats_post_level_attempts(int level_id)
	{
		WWWForm sendData = new WWWForm ();
		sendData.AddField ("level_id", level_id);
		StartCoroutine (this.SendStats ("post_level_attempts", sendData));
	}

	/// <summary>
	/// The uid is the player's user id for "fb" users and "guest_" plus mobi_id otherwise; the
	/// error is also written to the Unity log before it is sent.
	/// </summary>
	public void SendStats_error(string error_id, string error_message)
	{
		WWWForm sendData = new WWWForm ();

		string uid = string.Empty;
		if(Instance.user_type == "fb") {
			uid = PlayerModel.Instance.player.user_id;
		} else {
			uid = "guest_" + PlayerModel.Instance.mobi_id;
		}
		sendData.AddField ("uid", uid);
		sendData.AddField ("error_id", error_id);
		sendData.AddField ("text", error_message);

		Debug.LogError ("Error [" + error_id + "] " + error_message);
		StartCoroutine (this.SendStats ("log_error_msg", sendData));
	}

	//here we send data on ours server to make some statistic after 
	private IEnumerator SendStats(string method, WWWForm sendData) {
		// The stats method name is appended directly to STATS_URL, so that base URL must end where
		// a method name can follow; the response is awaited but not read.
		string statsUrl = AppConfig.Instance.STATS_URL + method;
		WWW statistics = new WWW (statsUrl, sendData);
		yield return statistics;
	}
	#endregion

	////////////////////////////////// Initialize Google IAP Billing Services 
	public void InitPricing()
    {
		// Nothing is set up when the device check reports a Kindle.
		if (AppModel.isKindle) {
        } else {
			// Handlers are subscribed and init runs only while no SKU info has been received, so a
			// second call after a successful query does nothing.
			if(Instance.google_sku_info == null || Instance.google_sku_info.Count < 1) {
				GoogleIABManager.billingSupportedEvent += OnBillingSupported;
				GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
				GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;

				InitPricingAndroid();
			} else {
				Debug.LogWarning("ApplicationInitCommand - InitPricing ALREADY INITED");
			}
		}
	}

	private void InitPricingAndroid() {
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
	}

	private void OnBillingSupported() {
		Debug.Log("ApplicationInitCommand - OnBillingSupported");

		// SKUs are PRODUCT_ID followed by each package id, so package id 3 becomes PRODUCT_ID +
		// "3"; ProductStoreIdToServerId and VerifyPayment later read the number after the last
		// dot.
		String[] skus = new string[Instance.packages.Count];
		for(int i = 0; i < Instance.packages.Count; i++) {
			skus[i] = AppConfig.Instance.PRODUCT_ID + Instance.packages[i].id.ToString();
			Debug.Log("OnBillingSupported - skus[ " + i + " ] = " + skus[i]);
		}
		Debug.Log("OnBillingSupported - skus.Length = " + skus.Length);

		GoogleIAB.queryInventory( skus );
	}

	private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> products) {
		Debug.Log("ApplicationInitCommand - OnQueryInventorySucceeded purchase: " + purchases.Count + "; products: " + products.Count);

		// All four handlers are removed once the query succeeds, so later billing events are not
		// handled here.
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;

		Instance.google_purchases = purchases;
		Instance.google_sku_info = products;

		string[] skus = new string[purchases.Count];
		for(int i = 0; i < purchases.Count; i++) {
			skus[i] = purchases[i].productId;
		}

		// Every owned purchase returned by the query is consumed, so consumable products can be
		// bought again.
		GoogleIAB.consumeProducts(skus);

		for(int i = 0; i < products.Count; i++) {
			Debug.Log("ApplicationInitCommand - OnQueryInventorySucceeded " + products[i].productId + " | " + products[i].price);
		}
	}

	private void OnBillingNotSupported(string error) {
		Debug.Log("ApplicationInitCommand - OnBillingNotSupported: " + error);

		// Init is retried until the shared counter reaches 30.
		if(_query_inventory_tries < 30) {
			_query_inventory_tries++;
			InitPricingAndroid();
		}

		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
	}

	private void OnQueryInventoryFailed(string error) {
		if(_query_inventory_tries < 30) {
			_query_inventory_tries++;
			InitPricingAndroid();
		}

		// The connection problem panel is shown on every failed query, including ones that are
		// followed by a retry.
		AppConfig.Instance.popupsController.ShowPanel ("connection_problem");

		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
	}

	private void OnConsumePurchaseSucceeded(GooglePurchase purchase) {}

	private void OnConsumePurchaseFailed(string error) {}
	////////////////////////////////// End Initialize Google IAP Billing Services 

	private void VerifyPayment(string sku, string UserId, string ReceiptId) {
		
		// The package number is the text after the last dot of the SKU; if there is no dot,
		// LastIndexOf returns -1 and the whole SKU is used.
		WWWForm sendData = new WWWForm ();
		
		string platform = string.Empty;
		
		int dotPosition = sku.LastIndexOf(".");
		string skuNumber = sku.Substring(dotPosition + 1);
		string sku_id = Instance.ProductStoreIdToServerId (skuNumber);
		
		string sendUrl = AppConfig.Instance.REST_API_BASE_URL + "/";
		// Guests are verified by device id with a hash of device id plus the API key; other users
		// are verified by user id and access token with a hash over both plus the API key.
		if (Instance.user_type == "guest") {
			sendUrl += "verifyAWSMobilePayments" +
				"/device_id/" + PlayerModel.Instance.device_id +
					"/hash/" + Common.Md5Sum(PlayerModel.Instance.device_id + 
					                         AppConfig.Instance.API_SECRET) +
					"/awsuid/" + WWW.EscapeURL (UserId) +
					"/receipt/" + WWW.EscapeURL (ReceiptId);
		} else {
			sendUrl += "verifyAWSPayments" +
				"/uid/" + PlayerModel.Instance.player.user_id +
					"/token/" + FacebookController.Instance.GetAccessToken () +
					"/hash/" + Common.Md5Sum(PlayerModel.Instance.player.user_id + 
					                         FacebookController.Instance.GetAccessToken () + 
					                         AppConfig.Instance.API_SECRET) +
					"/awsuid/" + WWW.EscapeURL (UserId) +
					"/receipt/" + WWW.EscapeURL (ReceiptId);
		}

		sendUrl += "/format/json";

		Debug.Log ("request = verify payment for sku " + sku);
		
		// The result is delivered through the success or fail callback, and each callback removes
		// its transaction when it is done.
		UCSS.HTTP.GetString (sendUrl, OnVerifyApiCallSuccess, OnVerifyApiCallFail);
	}
	
	void OnVerifyApiCallSuccess(string data, string transactionId) {
		
		// Credits the purchase before the waiting overlay is hidden.
		this.BuyResult ();
		
		this.HideWaitinig ();
		
		UCSS.HTTP.RemoveTransaction(transactionId);
	}
	
	void OnVerifyApiCallFail(string data, string transactionId) {
		AppConfig.Instance.popupsController.ShowPanel ("connection_problem");
		
		this.HideWaitinig ();
		
		UCSS.HTTP.RemoveTransaction(transactionId);
	}
	
	/// <summary>
	/// Uses _currentSku rather than a value passed in, so it must hold the SKU of the purchase
	/// being verified when the success callback runs.
	/// </summary>
	private void BuyResult () {
		int dotPosition = _currentSku.LastIndexOf(".");
		string skuNumber = _currentSku.Substring(dotPosition + 1);
		int currentPackageId = int.Parse (skuNumber);
		
		GameObject mapPanel = GameObject.Find ("Map panel");
		if (mapPanel != (GameObject)null) {
			Intro introComponent = mapPanel.GetComponent <Intro> ();
			
			// Packages 11 to 14 refresh lives from the server when the map panel is present; these
			// ids then fall through to the error log branch below.
			if (currentPackageId > 10 && currentPackageId <= 14) {
				introComponent.UpdateLivesFromServer ();
			}
		}
		
        // Packages 6 to 10 add to cash and packages up to 5 add to coins, in both cases by the
        // amount from GetPackageCurrency.
        if (currentPackageId > 5 && currentPackageId <= 10)
        {
            PlayerModel.Instance.player.cash += this.GetPackageCurrency(currentPackageId);
			PlayerModel.Instance.Updated();
		} else if (currentPackageId <= 5) {
			PlayerModel.Instance.player.coins += this.GetPackageCurrency(currentPackageId);
			PlayerModel.Instance.Updated();
		} else {
			Debug.LogError("[BuyResult] incorrect id = " + currentPackageId + " || this._currentSku = " + this._currentSku);
		}
	}
	
	/// <summary>
	/// Returns the currency of the first package with this id, or 0 when none matches, in which
	/// case the balance does not change.
	/// </summary>
	int GetPackageCurrency(int id) {
		for (int i = 0; i < packages.Count; i++) {
			if (packages[i].id == id) {
				return packages[i].currency;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Looks up both popup controller types in the scene each time and fades out the waiting
	/// overlay on each one that exists.
	/// </summary>
	void HideWaitinig () {
		this._pop_ups_controller =  FindObjectOfType<PopUpsController>();
		if (this._pop_ups_controller != (PopUpsController)null) {
			this._pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
		}

		PopUpsControllerGame pcg = FindObjectOfType<PopUpsControllerGame>();
		if (pcg != (PopUpsControllerGame)null) {
			pcg.waiting.FadeOutNoBack(0.04f, 0f);
		}
	}
	
	void OnDisable()
	{
		// Drops all DataUpdate subscribers when the component is disabled; backgroundUpdate
		// subscribers are kept.
		if (DataUpdate != null) DataUpdate = null;
	}
}

[System.Serializable]
public class CardProperties {
	public float iks;
	public float igrek;
	public float rot;
	public bool face_up;
	public bool activated;
	/// <summary>
	/// Unlike the lists below, this list has no initializer and stays null until it is assigned.
	/// </summary>
	public List<int> childs_ids;
	public int depth;
	public bool goal;
	public bool wax_mode;
	public bool wax_cure;
	public bool infected_mode;
	public bool infected_cure;
	public bool sand_mode;
	public bool sand_cure;
	public bool ice_mode;
	public bool ice_cure;
	public bool cobweb_mode;
	public bool wood_mode;
	public bool wild_card;
	/// <summary>
	/// These four lists start empty, so code reading them does not need a null check.
	/// </summary>
	public List<int> wax_childrens = new List<int>();
	public List<int> infected_childrens = new List<int>();
	public List<int> sand_childrens = new List<int>();
	public List<int> ice_childrens = new List<int>();
}
