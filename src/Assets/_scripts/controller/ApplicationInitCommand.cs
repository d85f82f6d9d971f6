/*
 * Runs the startup sequence that turns a login into a loaded game. A REST init call, or a merge
 * call that leads into it, is built as a signed URL path. On success it stores the gateway
 * address, daily bonus and payment packages, and an AMF init request then fills the shared model
 * singletons with texts, config, user, friends, lives, gifts, levels and areas. Parsing runs in a
 * coroutine that yields between sections while the loader progress steps through 10, 30, 50, 80
 * and 100. Levels are cached in a binary file, and a full level download follows when the stored
 * levels version differs from the config's.
 */
using UnityEngine;
using System.Collections;
using Amf;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class ApplicationInitCommand : MonoBehaviour
	{
	
		
		
		public PopUpsController popUpsController;
		public WaitingManager wManager;
		public AudioSource music;
		/// <summary>
		/// Both remote managers are looked up lazily with GetComponent on this GameObject, so the
		/// components must be attached next to this one.
		/// </summary>
		RemoteManagerSimple _remote_manager_simple;
		RemoteManager _remote_manager;
		
		/// <summary>
		/// Entry point for the normal login. The loader progress starts at 10 before the REST init
		/// call goes out.
		/// </summary>
		public void StartCommand ()
		{
				AppConfig.Instance.loginManager.loaderCapsule.progress = 10;
				InitApiCall();
		}

		/// <summary>
		/// Entry point for merging a guest account into a Facebook one. The merge call runs first,
		/// and OnMergeApiCallSuccess starts the normal init afterwards.
		/// </summary>
		public void StartCommandMerge ()
		{
				
				AppConfig.Instance.loginManager.loaderCapsule.progress = 10;
				InitApiCallMerge();
		}
		
	
		
		
		/// <summary>
		/// Runs once all init data is parsed. A player with no hi-scores is treated as new and sent
		/// straight into level 1. Above level 20 the map waits for background images, and otherwise
		/// the map loads after the fade.
		/// </summary>
		private void StartGame(){
				
				AppConfig.Instance.loginManager.loaderCapsule.progress = 100;
				
				// New player: a life is removed on the server only when the unlimited-lives period
				// has ended (unlimited_lifes_time is before current_time). Otherwise
				// OnRemoveLifeSuccess gets null, so SetLives leaves the lives unchanged and only
				// the level starts.
				if (PlayerModel.Instance.player.hi_scores.Count < 1) 
				{
						if(ChronoModel.Instance.unlimited_lifes_time < ChronoModel.Instance.current_time) {
								Amf3Array body = new Amf3Array ();
								AMFRequest request = new AMFRequest (AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.REMOVE_LIFE_METHOD, body);
								request.successHandler += OnRemoveLifeSuccess;
								request.failHandler += OnRemoveLifeFail;
								_remote_manager.Call (request);
						}else{
								OnRemoveLifeSuccess (null);
						}
				}else{
						
						if(PlayerModel.Instance.player.max_level > 20)
						{
							// CheckBackgroundDownload is subscribed before GetBackgroundIfNeeded
							// is called, so every backgroundUpdate raised from that call advances
							// the loader.
							AppModel.Instance.backgroundUpdate += CheckBackgroundDownload;
							AppModel.Instance.GetBackgroundIfNeeded();
						}else{
								StartCoroutine(LoadMapInDelay());
						}
				}
		}
		
		/// <summary>
		/// Handler for each background update. It adds 25 to the progress, capped at 100, and moves
		/// on to the map only once the backgrounds-ready PlayerPrefs flag equals 1. The guard
		/// returns early when the login manager or its loader is already gone.
		/// </summary>
		private void CheckBackgroundDownload()
		{
				if(AppConfig.Instance.loginManager == null || AppConfig.Instance.loginManager.loaderCapsule == null){
						
						return;
				}
				
				// The first update arrives with progress still at 100 from StartGame. If the
				// backgrounds are not yet flagged ready, the loader is reset and relabelled so the
				// +25 steps show download progress instead.
				if(AppConfig.Instance.loginManager.loaderCapsule.progress == 100)
				{
						if(!PlayerPrefs.HasKey("map_backgrounds_ready_06_2018") || PlayerPrefs.GetInt("map_backgrounds_ready_06_2018") == 0)
						{
								AppConfig.Instance.loginManager.loaderCapsule.Reset();
								AppConfig.Instance.loginManager.login_txt.text = "Downloading...";
						}
				}
				
				AppConfig.Instance.loginManager.loaderCapsule.progress += 25;
				if(AppConfig.Instance.loginManager.loaderCapsule.progress > 100){
						AppConfig.Instance.loginManager.loaderCapsule.progress = 100;
				}
						
				// When the ready flag is 1, the progress is forced to 100 however many updates
				// came in, and the map scene loads.
				if(PlayerPrefs.HasKey("map_backgrounds_ready_06_2018") && PlayerPrefs.GetInt("map_backgrounds_ready_06_2018") == 1)
				{
						AppConfig.Instance.loginManager.loaderCapsule.progress = 100;
						StartCoroutine(LoadMapInDelay());
				}
		}
		
		/// <summary>
		/// Fades the screen and music, then loads the map. The 0.6 s wait outlasts the five 0.1 s
		/// volume steps of FadeInMusic, so the music is silent before the scene changes.
		/// </summary>
		IEnumerator LoadMapInDelay()
		{
				wManager.FadeIn();
				StartCoroutine(FadeInMusic());
				yield return new WaitForSeconds(0.6f);
				Application.LoadLevel ("MapScene");
		
		}
		
		/// <summary>
		/// Despite its name it fades the music out. It saves the play position in
		/// AppConfig.stoppedMusic, then lowers the volume in five equal steps. Example: volume 1.0
		/// drops by 0.2 every 0.1 s to 0 and the source is stopped.
		/// </summary>
		IEnumerator FadeInMusic()
		{
				
				// The play position is saved before the fade so other code can resume the track
				// from the same point.
				AppConfig.Instance.stoppedMusic = music.time;
				float delta = music.volume/5;
				
				for (int i = 0; i < 5; i++)
				{
						music.volume -= delta;
						yield return new WaitForSeconds(0.1f);
				}
				music.Stop();
				
		}
		
		/// <summary>
		/// Applies the lives from the removeLife answer (nothing when data is null) and then starts
		/// level 1.
		/// </summary>
		private void OnRemoveLifeSuccess (object data)
		{
				SetLives (data);
				PlayFirstLevel ();
		}
		
		// Sets the lives, the life slots and the refill time from a LiveService.removeLife answer.
		public static void SetLives (object data)
		{
				// A null answer leaves the lives and the refill time untouched. A missing "lives"
				// entry does the same.
				if(data != null){
						object response = ((AMFResponse)data).body.Content;
						Amf3Array life_data = (Amf3Array)Resolver.Resolve (response, "lives");
						
						if(life_data != null){
								// The server sends lives as a fraction: the whole part is the
								// count of full lives and the fractional part is the progress
								// toward the next one.
								double floor_live = Math.Floor((double)life_data.AssociativeArray["lives"]);
				
								PlayerModel.Instance.player.lives = (int)(floor_live);
								PlayerModel.Instance.player.life_slots = (int)life_data.AssociativeArray ["lifeSlots"];
								if(PlayerModel.Instance.player.lives<PlayerModel.Instance.player.life_slots){	
										// Worked example: lives 2.4, lifeSlots 5, LIFE_REFILL_TIME
										// 1800 gives 2 lives. The 0.4 fraction is 720 s already
										// earned, so 1080 s remain, and life_refill_time =
										// current_time + 1080.
										double time = (((double)life_data.AssociativeArray["lives"])-((int)floor_live)) * AppConfig.Instance.LIFE_REFILL_TIME;
										time = AppConfig.Instance.LIFE_REFILL_TIME-time;
										time=Math.Round(time);
										time = ChronoModel.Instance.current_time+time;
					
										ChronoModel.Instance.life_refill_time = (int)time;
								}else{
										// A full set of slots means no refill is pending, and 0
										// marks that.
										ChronoModel.Instance.life_refill_time = 0;
								}
						}
				}
		}
		
		/// <summary>
		/// Sets level 1 both on LevelModel and on the player. It relies on levels_library having
		/// been filled by OnRemoteResponseIE, and index 0 must be the first level.
		/// </summary>
		private void PlayFirstLevel ()
		{
				LevelModel.Instance.current_level = 1;
				LevelModel.Instance.level = AppModel.Instance.levels_library [0];
				LevelModel.Instance.level.InitLevelData ();
		
				PlayerModel.Instance.player.attemptsPerSession++;
				PlayerModel.Instance.player.current_level = 1;
		
		        // screenHeight is cleared before the level scene loads.
		        AppConfig.Instance.screenHeight = 0;
		        Application.LoadLevel("LevelScene");
				
		}
		
		private void OnRemoveLifeFail (object data)
		{
				AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		}
		
		private void OnFail(string data){
			AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		}
		
		
		/// <summary>
		/// Builds the REST init URL as path segments, with a hash made by Md5Sum over the
		/// identifying values followed by API_SECRET. Guests are identified by device id; other
		/// users by user id and access token.
		/// </summary>
		private void InitApiCall() {
				
				String url;
				
				string newUserInit = "0";
				// isNewUser is "1" until a successful init stores the newUserInited key, so only
				// the first successful call reports a new user.
				if(!PlayerPrefs.HasKey("newUserInited"))
				{
						newUserInit = "1";
				}

				string deviceOS = "Android";
				
			
			if(AppModel.Instance.user_type == "guest"){
					Debug.Log ("ApplicationInitCommand - InitApiCall MOBI");
						url = AppConfig.Instance.REST_API_BASE_URL 
								+ "/initMobi/device_id/" + PlayerModel.Instance.device_id;
						string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);
						url += "/hash/" + hash;
						url += "/isNewUser/" + newUserInit;
						url += "/deviceOS/" + deviceOS;
						url += "/format/json";
			}else{
					Debug.Log ("ApplicationInitCommand - InitApiCall FB");
						url = AppConfig.Instance.REST_API_BASE_URL + "/init/uid/"+PlayerModel.Instance.player.user_id+"/token/"+FacebookController.Instance.GetAccessToken();
						string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id+FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);
						url += "/hash/" + hash;
						url += "/isNewUser/" + newUserInit;
						url += "/deviceOS/" + deviceOS;
						url += "/format/json";
			}
			
				Debug.Log ("ApplicationInitCommand - InitApiCall:" + AppConfig.Instance.REST_API_BASE_URL);
				
				// The handlers are removed before they are added, so a repeated call keeps exactly
				// one subscription each. This matters when the merge path calls here again on the
				// same component.
				if(_remote_manager_simple == null) {
						_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
				}
				_remote_manager_simple.url = url;
				_remote_manager_simple.SuccesHandler -= OnInitApiCallSuccess;
				_remote_manager_simple.FailHandler -= OnInitApiCallFail;
				_remote_manager_simple.SuccesHandler += OnInitApiCallSuccess;
				_remote_manager_simple.FailHandler += OnInitApiCallFail;
				_remote_manager_simple.Call();
				
		}
		
	
		
		/// <summary>
		/// Builds the merge URL from the user id, access token and device id, signed the same way
		/// as the init URL. It adds OnMergeApiCallSuccess without removing it first, so each call
		/// here adds one more subscription.
		/// </summary>
		private void InitApiCallMerge() {

				String url = AppConfig.Instance.REST_API_BASE_URL + "/mobileFbMerge/uid/"+PlayerModel.Instance.player.user_id+"/token/"+FacebookController.Instance.GetAccessToken();
				string hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id+FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);
				url += "/hash/" + hash;
				url += "/device_id/" + PlayerModel.Instance.device_id;
				url += "/format/json";

				if(_remote_manager_simple == null) {
						_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
				}
				_remote_manager_simple.url = url;
				_remote_manager_simple.SuccesHandler += OnMergeApiCallSuccess;
				_remote_manager_simple.FailHandler += OnInitApiCallFail;
				_remote_manager_simple.Call();
		}
		
		/// <summary>
		/// A merge counts as successful only when userData is the boolean true. The stored type and
		/// device-id entries for this app version are then blanked, the user becomes "fb", and the
		/// normal init runs. Any other answer only logs a warning and the startup stops here.
		/// </summary>
		private void OnMergeApiCallSuccess(string data){
				
					JSONObject jsonObject = new JSONObject (data);
					
					if(jsonObject.HasField ("userData") && jsonObject ["userData"].type == JSONObject.Type.BOOL && jsonObject ["userData"].b) {
							PlayerPrefs.SetString ("s_t_type" + AppConfig.Instance.app_version, string.Empty);
							PlayerPrefs.SetString ("s_t_device_id" + AppConfig.Instance.app_version, string.Empty);
							AppModel.Instance.user_type = "fb";
							// The merge handler is removed before InitApiCall so the next answer
							// from the same RemoteManagerSimple is not treated as a merge answer.
							_remote_manager_simple.SuccesHandler -= OnMergeApiCallSuccess;
							InitApiCall ();
					} else {
							Debug.LogWarning ("[ServerController] [OnMergeApiCallSuccess] userData not present in answer or has error");
					}
				
				
		}
		
		/// <summary>
		/// Reads the init answer into AppConfig and AppModel, then starts the AMF stage through
		/// InitData. A null answer stops the sequence with the loader at 30. The newUserInited key
		/// is stored before parsing, so a parse failure still counts as inited.
		/// </summary>
		private void OnInitApiCallSuccess(string data) {
				
			Debug.Log ("[OnInitApiCallSuccess]");
			PlayerPrefs.SetInt("newUserInited", 1);
			AppConfig.Instance.loginManager.loaderCapsule.progress = 30;
			
			if (data != null) {
				
					
				JSONNode json = JSON.Parse (data);
				
				// The gameServer value becomes GATEWAY_URL, which InitData and DownloadLevels use
				// as the AMF endpoint.
				AppConfig.Instance.GATEWAY_URL = NodeToString(json ["gameServer"]);
				Debug.Log ("AppConfig.Instance.GATEWAY_URL = " + AppConfig.Instance.GATEWAY_URL);
				
				
				// Only guests get a mobi_id. InitData sends that id instead of the user id.
				if(AppModel.Instance.user_type == "guest"){
						PlayerModel.Instance.mobi_id = NodeToString(json ["userData"]["userId"]);
						Debug.Log ("PlayerModel.Instance.mobi_id = " + PlayerModel.Instance.mobi_id);
				}
				
				// isBonus and consecutive arrive as strings and are parsed with Int32.Parse, which
				// throws on anything that is not an integer.
				int isBonus = Int32.Parse((string) json["dailyBonus"]["isBonus"]);
				if(isBonus == 0){
						AppModel.Instance.is_bonus = (false);
				}else{
						AppModel.Instance.is_bonus = (true);
				}
				AppModel.Instance.consecutive_days = Int32.Parse((string) json["dailyBonus"]["consecutive"]);

				if(json["livesXpromoUrl"] == null){
					Debug.LogWarning("livesXpromoUrl is null");
				}
				else{
					AppConfig.livesXpromoUrl = NodeToString(json ["livesXpromoUrl"]);
				}
				
				// Server package ids are remapped to local ids, while server_id keeps the
				// original.
				JSONArray payment_packages = json["paymentPackages"].AsArray;
				for( int i = 0; i < payment_packages.Count; i++){
						
						PackageVO vo = new PackageVO();
						vo.id = Int32.Parse((string)payment_packages[i]["id"]);
						vo.server_id = vo.id;
						
						// Ids 1 and 6 are dropped and ids below 11 move down by one; 15 and 16 are
						// then mapped separately. Examples: 2→1, 5→4, 7→6, 10→9, 15→5, 16→10, and
						// 12 stays 12. The packages list is appended to, never cleared.
						if(vo.id == 1 || vo.id == 6) continue;
						if(vo.id < 11) {
								vo.id = vo.id -1;
						}
						if(vo.id == 15) {
								vo.id = 5;
						}
						if(vo.id == 16) {
								vo.id = 10;
						}
						vo.title = payment_packages[i]["title"];
						vo.currency = Int32.Parse((string)payment_packages[i]["currency"]);
						vo.description = payment_packages[i]["description"];

						AppModel.Instance.packages.Add(vo);
						
				}

				InitData();
				
			}
		}
		
		private void OnInitApiCallFail(string data){
			Debug.Log("ApplicationInitCommand - OnInitApiCallFail " + data);
			AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		}
		
		/// <summary>
		/// Strips the first and last character from the node's text, for example the quotes around
		/// a JSON string, so "\"abc\"" becomes abc. Text shorter than two characters makes
		/// Substring throw.
		/// </summary>
		private string NodeToString(JSONNode node){
		
				string s = node.ToString();
				s = s.Substring(1, s.Length-2);
				
				return s;
		}
		
		/// <summary>
		/// Starts the AMF stage. A global header carries the user id, user type and app version on
		/// every AMF request. The RemoteManager is set up only on first use, so GATEWAY_URL must
		/// already be set by OnInitApiCallSuccess.
		/// </summary>
		private void InitData() {
				
				AppConfig.Instance.loginManager.loaderCapsule.progress = 50;
				Amf3Object data = new Amf3Object ();
				
				if (AppModel.Instance.user_type == "guest") {
						
						data ["userId"] = PlayerModel.Instance.mobi_id;
						data ["userType"] = "mobi";
						
				} else {
			
						data ["userId"] = PlayerModel.Instance.player.user_id;
						data ["userType"] = "fb";
			
				}
				data["app_ver"] = Application.version;
				
				AMFRequest.addGlobalHeader("data", false, data);
	
				if (_remote_manager == null) {
						_remote_manager = gameObject.GetComponent<RemoteManager> ();
						// Headers and the URL are applied only inside this null check. Later calls
						// reuse the same manager without adding the headers again.
						_remote_manager.AddHeader ("Content-Type", "application/x-amf");
						_remote_manager.AddHeader ("Accept-Encoding", "gzip,deflate,sdch");
							_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
				}
				
				// The body holds, in order: an empty array, the current language, the highest area
				// stored with cached levels (0 when none), and the app version.
				Amf3Array body = new Amf3Array ();
				body.DenseArray.Add (new Amf3Array().DenseArray);
				body.DenseArray.Add(TextUtil.Instance.current_language);
				
				int maxArea = 0;
				if(PlayerPrefs.HasKey("maxArea")){
						maxArea = PlayerPrefs.GetInt("maxArea");
				}
				body.DenseArray.Add(maxArea);
				body.DenseArray.Add(Application.version);
				AMFRequest request = new AMFRequest (AppConfig.Instance.INIT_SERVICE, AppConfig.Instance.GAME_METHOD, body);
				request.successHandler += OnRemoteResponse;
				request.failHandler += OnRemoteFail;
				_remote_manager.Call (request);
		}
		
		/// <summary>
		/// Moves the loader to 80 and parses the answer in a coroutine, so the work can be spread
		/// over frames.
		/// </summary>
		private void OnRemoteResponse (object data)
		{
			AppConfig.Instance.loginManager.loaderCapsule.progress = 80;
			StartCoroutine(OnRemoteResponseIE(data));
		}
		
		/// <summary>
		/// Parses the whole init answer section by section, yielding WaitForEndOfFrame between
		/// sections. The order matters: config must be parsed before gifts, which read cooldowns
		/// from it. Levels and areas must both be loaded before the levels are attached to areas,
		/// and everything before StartGame.
		/// </summary>
		IEnumerator OnRemoteResponseIE(object data){
				
				
				object response = ((AMFResponse)data).body.Content;
				Amf3Array lang = (Amf3Array)Resolver.Resolve (response, "locale");
		
				Dictionary<string, string> parseLang = new Dictionary<string, string>();
				// Null locale values become empty strings, so TextUtil never holds a null text.
				foreach( KeyValuePair<string,object> entry in lang.AssociativeArray ) {
						parseLang.Add(entry.Key, entry.Value != null ? entry.Value.ToString() : string.Empty);
				}
				TextUtil.Instance.lang = parseLang;
				
				yield return new WaitForEndOfFrame();
				
				// functionality items ---------------------------------------
				Amf3Array items = (Amf3Array)Resolver.Resolve(response, "items");
				int collectionNumber = items.DenseArray.Count;

				ItemVO item_vo = null;
				Amf3Object currentObject = null;
				string temp_s = string.Empty;

				// The item library is rebuilt from scratch. Items.Add throws if two items share a
				// name.
				AppModel.Instance.items_library = new Dictionary<string, ItemVO>();

				int i = 0;
				while(i < collectionNumber) {
		
					currentObject = (Amf3Object)items.DenseArray[i];
					item_vo = new ItemVO();
					item_vo.FillData(currentObject);
					AppModel.Instance.items_library.Add(item_vo.name, item_vo);
					i++;
				}
				
				Amf3Array config = (Amf3Array)Resolver.Resolve(response, "config");
				AppConfig.Instance.SUPPORT_EMAIL = config.AssociativeArray["SUPPORT_EMAIL"].ToString();
				AppConfig.Instance.FACEBOOK_PAGE_ID = config.AssociativeArray["FACEBOOK_PAGE_ID"].ToString();
				AppConfig.Instance.PROMO_LEVELS_DELTA = (int)(config.AssociativeArray["PROMO_LEVELS_DELTA"]);
				// LEVELS_VERSION falls back to "none" when absent. That string is later compared
				// with the stored levels_version to decide on a full download.
				if(config.AssociativeArray.ContainsKey("LEVELS_VERSION"))
				{
						AppConfig.Instance.LEVELS_VERSION = config.AssociativeArray["LEVELS_VERSION"].ToString();
				}else{
						AppConfig.Instance.LEVELS_VERSION = "none";
				}
				AppConfig.Instance.CASH_VALUE = (int)config.AssociativeArray["cash_value"];
				AppConfig.Instance.FRIEND_VALUE = (int)config.AssociativeArray["friend_value"];
				AppConfig.Instance.JOKER_BONUS = (int)config.AssociativeArray["joker_bonus"];
				AppConfig.Instance.LONGEST_STREAK_CARD_BONUS = (int)config.AssociativeArray["longes_streak_bonus"];
				AppConfig.Instance.PERFECT_GAME_BONUS = (int)config.AssociativeArray["perfect_game_bonus"];
				AppConfig.Instance.POINTS_COEFFICIENT = (double)config.AssociativeArray["points_coefficient"];
				AppConfig.Instance.POINTS_STEP = (double)config.AssociativeArray["points_step"];
				AppConfig.Instance.POINTS_UNIT = (int)config.AssociativeArray["points_unit"];
				AppConfig.Instance.STREAK_BONUS_COINS_QUANTITY = (int)config.AssociativeArray["streak_bonus_coins_quantity"];
				AppConfig.Instance.STREAK_BONUS_COUNT = (int)config.AssociativeArray["streak_bonus_count"];
				AppConfig.Instance.LIFE_REFILL_TIME = (int)config.AssociativeArray["free_life_time"];
				AppConfig.Instance.POWERUP_BONUS = (int) config.AssociativeArray["powerup_bonus"];
				AppConfig.Instance.DAILY_BONUS = (int)config.AssociativeArray["daily_bonus"];
				AppConfig.Instance.DAY_COINS_BONUS = (int)config.AssociativeArray["coins_for_day"];
				AppConfig.Instance.DAY_CASH_BONUS = (int)config.AssociativeArray["cash_for_5_day"];
				AppConfig.END_EXTRA_CARDS_VALUE = (int)config.AssociativeArray["end_extra_cards_value"];
				AppConfig.END_EXTRA_TIME_VALUE = (int)config.AssociativeArray["end_extra_time_value"];
				AppConfig.Instance.LIKES_START = (int)config.AssociativeArray["likes_start"];
				AppConfig.Instance.LIKES_STEP = (int)config.AssociativeArray["likes_step"];
				
				// Cooldown and max-quantity maps are keyed by the AppConfig gift constants and
				// rebuilt on each init.
				AppConfig.Instance.giftsCooldowns = new Dictionary<string, int>();
				AppConfig.Instance.giftsMaxQnt = new Dictionary<string, int>();
				AppConfig.Instance.giftsCooldowns.Add(AppConfig.Instance.GIFT_LIFE, (int)config.AssociativeArray["gift_life_cooldown"]);
				AppConfig.Instance.giftsCooldowns.Add(AppConfig.Instance.GIFT_ELF, (int)config.AssociativeArray["gift_elf_cooldown"]);
				AppConfig.Instance.giftsCooldowns.Add(AppConfig.Instance.GIFT_DWARF, (int)config.AssociativeArray["gift_dwarf_cooldown"]);
				AppConfig.Instance.giftsCooldowns.Add(AppConfig.Instance.GIFT_WIZARD, (int)config.AssociativeArray["gift_wizard_cooldown"]);
				AppConfig.Instance.giftsMaxQnt.Add(AppConfig.Instance.GIFT_LIFE, (int)config.AssociativeArray["gift_life_qty"]);
				AppConfig.Instance.giftsMaxQnt.Add(AppConfig.Instance.GIFT_ELF, (int)config.AssociativeArray["gift_elf_qty"]);
				AppConfig.Instance.giftsMaxQnt.Add(AppConfig.Instance.GIFT_DWARF, (int)config.AssociativeArray["gift_dwarf_qty"]);
				AppConfig.Instance.giftsMaxQnt.Add(AppConfig.Instance.GIFT_WIZARD, (int)config.AssociativeArray["gift_wizard_qty"]);
				AppConfig.Instance.notification_title = config.AssociativeArray["notification_title"].ToString();
				AppConfig.Instance.notification_description = config.AssociativeArray["notification_description"].ToString();
				
				if(config.AssociativeArray.ContainsKey("level_batching_max")){
						AppConfig.Instance.LEVEL_BATCHING_MAX = (int)config.AssociativeArray["level_batching_max"];
						AppConfig.Instance.LEVEL_BATCHING_RELEASEDATE = (string)config.AssociativeArray["level_batching_releaseDate"];
						Debug.Log("AppConfig.Instance.LEVEL_BATCHING_MAX = " + AppConfig.Instance.LEVEL_BATCHING_MAX + ", LEVEL_BATCHING_RELEASEDATE = " + AppConfig.Instance.LEVEL_BATCHING_RELEASEDATE);
				}
					
				if((int)config.AssociativeArray["gift_life_allowed"] == 1){
						AppConfig.Instance.GIFT_LIFE_ALLOWED = true;
				}
				AppConfig.Instance.GIFT_LIFE_ALLOWED = true;
				
				
				// chests is a comma list of stars_coins_cash entries, and the list position
				// becomes the id. Example: "10_500_2" gives stars 10, coins 500, cash 2.
				string chests = (string)config.AssociativeArray["chests"];
				string[] all_chests = chests.Split(new char[] {','});
				
				AppConfig.Instance.TREASURES = new List<TreasureVO>();
				temp_s = string.Empty;
				for(i = 0;i < all_chests.Length;i++){
						temp_s = all_chests[i];
						string[] chest_parts = temp_s.Split(new char[] {'_'});
						TreasureVO treasure = new TreasureVO();
						treasure.cash = int.Parse(chest_parts[2]);
						treasure.coins = int.Parse(chest_parts[1]);
						treasure.id = i;
						treasure.stars = int.Parse(chest_parts[0]);
						AppConfig.Instance.TREASURES.Add(treasure);
				}
				
				// invite_display is a comma list of level numbers at which invites are shown. A
				// repeated level makes Add throw.
				string invite_display = (string)config.AssociativeArray["invite_display"];
				string[] all_invites = invite_display.Split(new char[] {','});
				
				AppConfig.Instance.INVITE_DISPLAY = new Dictionary<int, bool>();
				for(i=0;i<all_invites.Length;i++){
						int invite_level = int.Parse(all_invites[i]);
						
						AppConfig.Instance.INVITE_DISPLAY.Add(invite_level, true);
				}
				
				// Each tutorial entry is id_level, stored keyed by level. Example: "3_12" gives
				// TUTORIALS[12] = 3.
				string tutorials = (string)config.AssociativeArray["tutorials"];
				string[] all_tutorials = tutorials.Split(new char[] {','});
				
				AppConfig.Instance.TUTORIALS = new Dictionary<int, int>();
				for(i = 0;i < all_tutorials.Length;i++) {
						temp_s = all_tutorials[i];
						string[] temp_tutorial = temp_s.Split(new char[] {'_'});
						int temp_tutorial_id = int.Parse( temp_tutorial[0] );
						int temp_tutorial_level = int.Parse( temp_tutorial[1] );
						AppConfig.Instance.TUTORIALS.Add(temp_tutorial_level , temp_tutorial_id);
				}
				
				// Each friend_helper entry is level_chance_threshold_add, keyed by level. Example:
				// "5_30_10_3" gives level 5 a chance of 30, a threshold of 10 and 3 added cards.
				string f_helpers = (string)config.AssociativeArray["friend_helper"];
				
				string[] all_f_helpers = f_helpers.Split(new char[] {','});
				
				AppConfig.Instance.FRIEND_HELPER = new Dictionary<int, FriendHelperVO>();
				for(i = 0;i < all_f_helpers.Length;i++) {
						temp_s = all_f_helpers[i];
						string[] helper_parts = temp_s.Split(new char[] {'_'});
						int helper_level = int.Parse( helper_parts[0] );
						FriendHelperVO helper = new FriendHelperVO();
						helper.chance = int.Parse( helper_parts[1] );
						helper.card_threshold = int.Parse( helper_parts[2] );
						helper.cards_add = int.Parse( helper_parts[3] );
						AppConfig.Instance.FRIEND_HELPER.Add (helper_level , helper);
				}
				
				
				// user data -------------------------------------------------
				Amf3Object user = (Amf3Object)Resolver.Resolve(response, "userData");
				PlayerModel.Instance.player.FillData(user);
				
				
				// Friends whose maxLevel fails to parse are reported through SendStats_error and
				// skipped. Only friends with maxLevel above 0 are kept.
				Amf3Array friends = (Amf3Array)Resolver.Resolve(response, "friends");
				PlayerModel.Instance.friends = new Dictionary<string, UserVO>();
				
				if(friends != null){
						collectionNumber = friends.DenseArray.Count;
						for(i=0; i < collectionNumber; i++) {
								currentObject = (Amf3Object)friends.DenseArray[i];
								
								int tempMaxLevel = 0;
								try{
										tempMaxLevel = Int32.Parse(currentObject["maxLevel"].ToString());
								}catch(Exception e){
										AppModel.Instance.SendStats_error("app_init","Get [maxLevel] error. "+ e.Message);
										continue;
								}
								if(tempMaxLevel>0){
					
										FriendVO friend_vo = new FriendVO();
										friend_vo.FillData(currentObject);
										PlayerModel.Instance.friends.Add(friend_vo.user_id, friend_vo);
								}
						}
						
						// friendsToLevels maps a max level to one friend, other than the player.
						// When several friends share a level, the last one in the dictionary's
						// enumeration wins.
						foreach(KeyValuePair<string,UserVO> active_friend in PlayerModel.Instance.friends){
								if(active_friend.Value.user_id != PlayerModel.Instance.player.user_id){
										PlayerModel.Instance.friendsToLevels[active_friend.Value.max_level] = active_friend.Value;
								}
						}
				}
				
				// The player is always added to the friends map under their own id. The indexer
				// overwrites any entry already there instead of throwing.
				PlayerModel.Instance.friends[PlayerModel.Instance.player.user_id] = PlayerModel.Instance.player;
			
				//LIVES -----
				Amf3Array lives = (Amf3Array)Resolver.Resolve(response, "lives");
				
				if(lives != null){
						
						
						// current_time is taken from the server timestamp only when a lives block
						// is present.
						double time = double.Parse (Resolver.Resolve(response, "timestamp").ToString());
						ChronoModel.Instance.current_time = time;
				
				
						int freeLives;
						string freeLives_s = lives.AssociativeArray["freeLives"].ToString();
						
						
				
						// A freeLives value that fails to parse leaves freeLives at 0 before it
						// goes to SetUnlimitedLivesTime.
						int.TryParse(freeLives_s, out freeLives);
						
						ChronoModel.Instance.SetUnlimitedLivesTime(freeLives);
						ChronoModel.Instance.InitTimer();
						
						
				
						double floor_live = Math.Floor((double)lives.AssociativeArray["lives"]);
						
						PlayerModel.Instance.player.lives = (int)(floor_live);
						PlayerModel.Instance.player.life_slots = (int)lives.AssociativeArray ["lifeSlots"];
						
						if(PlayerModel.Instance.player.lives<PlayerModel.Instance.player.life_slots){	
								// Same fractional-life arithmetic as SetLives: the fraction of a
								// life already earned is subtracted from a full refill period and
								// added to current_time.
								time = (((double)lives.AssociativeArray["lives"])-((int)floor_live)) * AppConfig.Instance.LIFE_REFILL_TIME;
								
					
								time = AppConfig.Instance.LIFE_REFILL_TIME-time;
								time=Math.Round(time);
								time = ChronoModel.Instance.current_time+time;
					
								ChronoModel.Instance.life_refill_time = (int)time;
						}else{
								ChronoModel.Instance.life_refill_time = 0;
						}
				}
				
				yield return new WaitForEndOfFrame();
				
				double serverTime = Convert.ToDouble(Resolver.Resolve(response, "timestamp"));
				
				// gifts ------------------------------------------------------
				Amf3Array gifts = (Amf3Array)Resolver.Resolve(response, "gifts");
				
				
				PlayerModel.Instance.gifts_received = new Dictionary<string, GiftVO>();

				if(gifts != null){
						
						
						collectionNumber = gifts.DenseArray.Count;
						GiftVO gift_vo = null;
						currentObject = null;
						temp_s = string.Empty;
						
						for( i = 0; i < collectionNumber; i++) {
								currentObject = (Amf3Object)gifts.DenseArray[i];
								gift_vo = new GiftVO();
								gift_vo.FillData(currentObject);
								gift_vo.name = gift_vo.label;

								// Gifts whose label has no cooldown key in config are skipped with
								// a warning. Labels are stored lowercased.
								if(!config.AssociativeArray.ContainsKey("gift_"+gift_vo.label + "_cooldown"))
								{
										Debug.LogWarning("incorect gift - " + gift_vo.label);
										continue;
								}

								gift_vo.cooldown = (int)config.AssociativeArray["gift_"+gift_vo.label + "_cooldown"];
								gift_vo.max_quantity = (int)config.AssociativeArray["gift_"+gift_vo.label+"_qty"];
								// The cooldown end is converted from server time to local time.
								// Example: gift timestamp 1000, cooldown 3600, server time 2000
								// gives 2600 s left, so the counter finishes at current_time +
								// 2600.
								gift_vo.localTimeCounterFinish = ChronoModel.Instance.current_time + ((gift_vo.timestamp + gift_vo.cooldown) - serverTime);
								
								PlayerModel.Instance.gifts_received.Add(gift_vo.label.ToLower(), gift_vo);
						}
				}
				
				yield return new WaitForEndOfFrame();
				
				// levels -----------------------------------------------------  
				Amf3Array levels = (Amf3Array)Resolver.Resolve(response, "levels");
				collectionNumber = levels.DenseArray.Count;
				
				Debug.Log ("LEVELS collectionNumber = " + collectionNumber);
				
				LevelVO level_vo = null;
				AreaVO area_vo = null;
				currentObject = null;

				
				AppModel.Instance.levels_library = new List<LevelVO>();

				int maxAreaInFiles = 0;
				if(PlayerPrefs.HasKey("maxArea")){
						maxAreaInFiles = PlayerPrefs.GetInt("maxArea");
				}
				
				
				// Cached levels are read from levels.bin only when a maxArea preference above 0
				// exists. A SerializationException is reported and leaves the library empty.
				string pathToLevels = Application.persistentDataPath;
				pathToLevels = System.IO.Path.Combine(pathToLevels, "levels.bin");
				if(maxAreaInFiles>0 && System.IO.File.Exists(pathToLevels))
				{
						try{
						using (System.IO.Stream stream = System.IO.File.Open(pathToLevels, System.IO.FileMode.Open)) {
								var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
								AppModel.Instance.levels_library = (List<LevelVO>) binaryFormatter.Deserialize(stream);
						}
						}catch(System.Runtime.Serialization.SerializationException e){
								AppModel.Instance.SendStats_error("app_init","Load levels error! [" + e.Message +"]");
						}
				}
				
				// The last cached entry is taken as the highest level, which assumes the cache is
				// stored in ascending level order.
				LevelVO last_level = null;
				if(AppModel.Instance.levels_library.Count>0){
				
						last_level = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count-1];
						
				}
				
				bool levelsAdded = false;
				for(i = 0; i < collectionNumber; i++) {
						
						currentObject = (Amf3Object)levels.DenseArray[i];
						level_vo = new LevelVO();
						level_vo.FillData(currentObject);
		
						// Only server levels numbered above the last cached one are appended.
						// Example: cache up to 120 and server levels 1..150 add 121..150.
						if(last_level == null || level_vo.number>last_level.number){
								AppModel.Instance.levels_library.Add(level_vo);
								levelsAdded = true;	
						}
			
				}
		
				// The cache file is rewritten and maxArea is set to the last level's area only
				// when something was appended. IO errors are reported, not thrown.
				if(levelsAdded)
				{
						try{
								using (System.IO.Stream stream = System.IO.File.Open(pathToLevels, System.IO.FileMode.Create)) {
										var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
										binaryFormatter.Serialize(stream, AppModel.Instance.levels_library);
								}
								
								PlayerPrefs.SetInt("maxArea", AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count-1].area);
								
						}catch(System.IO.IOException e){
						AppModel.Instance.SendStats_error("app_init","Save levels error! [" + e.Message +"]");
				}

				}
				yield return new WaitForEndOfFrame();

				Amf3Array areas = (Amf3Array)Resolver.Resolve(response, "areas");
				collectionNumber = areas.DenseArray.Count;
				
				Debug.Log ("AREAS collectionNumber = " + collectionNumber);
				
				level_vo = null;
				area_vo = null;
				currentObject = null;
				AppModel.Instance.areas_library = new List<AreaVO>();
				for(i = 0; i < collectionNumber; i++){
		
						currentObject = (Amf3Object)areas.DenseArray[i];
						area_vo = new AreaVO();
						area_vo.FillData(currentObject);
						// An owned area marks every earlier area as owned too. Example: flags
						// F,F,T,F become T,T,T,F.
						if(area_vo.owned){
								for(int j=i-1;j>=0;j--){
										AppModel.Instance.areas_library[j].owned = true;
								}
						}
						AppModel.Instance.areas_library.Add(area_vo);
				}
					
				// Area numbers on levels are 1-based: a level with area 3 goes into
				// areas_library[2]. A level pointing past the loaded areas throws.
				for(i = 0; i < AppModel.Instance.levels_library.Count ; i++){
					
						level_vo = AppModel.Instance.levels_library[i];
						area_vo = AppModel.Instance.areas_library[level_vo.area - 1];
						area_vo.levels_library.Add (level_vo);
				}
				
				if(AppModel.Instance.user_type != "guest"){
						FacebookController.Instance.GetFBFriends();
						FacebookController.Instance.GetFBInvitableFriends();
				}
				
				AppModel.Instance.InitPricing();
				
				if(AppModel.Instance.user_type== "fb"){
						FacebookController.Instance.GetActualGifts();
				}
				// StartGame may load another scene. Surviving that load requires the
				// DontDestroyOnLoad call below to keep this object, so that the delayed level
				// download can still run after the scene change.
				StartGame();
				if(!PlayerPrefs.HasKey("levels_version") || PlayerPrefs.GetString("levels_version") != AppConfig.Instance.LEVELS_VERSION)
				{
						GameObject.DontDestroyOnLoad(this.gameObject);
						yield return new WaitForSeconds(5);
						// After 5 seconds the full level set is requested again, independent of
						// the game start.
						DownloadLevels();
				}
		}
		
		/// <summary>
		/// Sends the same AMF init request as InitData but with 0 instead of the stored maxArea.
		/// Its answer is used only for levels.
		/// </summary>
		private void DownloadLevels()
		{
				Debug.Log("[DownloadLevels]");
				Amf3Object data = new Amf3Object ();
				
				if (AppModel.Instance.user_type == "guest") {
						
						
						data ["userId"] = PlayerModel.Instance.mobi_id;
						data ["userType"] = "mobi";
						
						
				} else {
					data ["userId"] = PlayerModel.Instance.player.user_id;
					data ["userType"] = "fb";
				}
				
				data["app_ver"] = Application.version;
				AMFRequest.addGlobalHeader("data", false, data);

				if (_remote_manager == null) {
						_remote_manager = gameObject.GetComponent<RemoteManager> ();
						_remote_manager.AddHeader ("Content-Type", "application/x-amf");
						_remote_manager.AddHeader ("Accept-Encoding", "gzip,deflate,sdch");
						_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
				}
				
				Amf3Array body = new Amf3Array ();
				body.DenseArray.Add (new Amf3Array().DenseArray);
				body.DenseArray.Add(TextUtil.Instance.current_language);
				body.DenseArray.Add(0);
				body.DenseArray.Add(Application.version);
				AMFRequest request = new AMFRequest (AppConfig.Instance.INIT_SERVICE, AppConfig.Instance.GAME_METHOD, body);
				request.successHandler += OnRemoteLevelsResponse;
				request.failHandler += OnRemoteFail;
				_remote_manager.Call (request);
		}
		
		/// <summary>
		/// Rebuilds levels.bin from every level in the answer, replacing the cache. It then stores
		/// the area of the last level as maxArea and records LEVELS_VERSION, so the next start
		/// skips the full download.
		/// </summary>
		private void OnRemoteLevelsResponse (object data)
		{
				object response = ((AMFResponse)data).body.Content;
				Amf3Array levels = (Amf3Array)Resolver.Resolve(response, "levels");
				int collectionNumber = levels.DenseArray.Count;

				string pathToLevels = Application.persistentDataPath;
				pathToLevels = System.IO.Path.Combine(pathToLevels, "levels.bin");

				LevelVO level_vo = null;
				Amf3Object currentObject = null;

				List<LevelVO> fileDataList = new List<LevelVO>();
				
				for(int i = 0; i < collectionNumber; i++) {
		
						currentObject = (Amf3Object)levels.DenseArray[i];
						level_vo = new LevelVO();
						level_vo.FillData(currentObject);
						fileDataList.Add(level_vo);
				}

				try{
						using (System.IO.Stream stream = System.IO.File.Open(pathToLevels, System.IO.FileMode.Create)) {
								var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
								binaryFormatter.Serialize(stream, fileDataList);
						}
						// An empty levels answer makes this index -1, and that exception is not
						// the IOException caught below.
						PlayerPrefs.SetInt("maxArea", fileDataList[fileDataList.Count-1].area);
						PlayerPrefs.SetString("levels_version", AppConfig.Instance.LEVELS_VERSION);
				}catch(System.IO.IOException e){
						AppModel.Instance.SendStats_error("app_init","Save levels error! [" + e.Message +"]");
				}
		}
		
		/// <summary>
		/// Any AMF failure, whether init or level download, shows the connection-problem panel.
		/// </summary>
		private void OnRemoteFail (object data)
		{
			AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		}
	}
