/*
 * Wraps the Prime31 Facebook plugin for Android in a singleton that is created on first use and
 * persists across scene loads. It logs the player in, loads their profile and friend lists into
 * PlayerModel, opens share and game-request dialogs, and queues posts to a game backend. Login is
 * asynchronous: the plugin's session-opened event either fetches the user's data, ending in
 * onUserAuthenticated, or, when a publish-permission login was in progress, sends the queued
 * posts. The askPublishPermissions flag and the pendingPosts list carry that state between the
 * Do...Call methods, the permission request and the event handlers, while the PlayerPrefs key
 * publishAllowed caches whether publish_actions was granted.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

using SimpleJSON;



public class FacebookController:MonoBehaviour{

	/// <summary>
	/// Set from the /me result in RequestMyData; UpdateGifts compares each request's recipient with
	/// it, so gifts are matched only after the profile has loaded.
	/// </summary>
	private string _userId = String.Empty;
	private string _firstName = String.Empty;

	/// <summary>
	/// Init overwrites whatever value was assigned to this field before it runs.
	/// </summary>
	public string FBAPPID;
	
	/// <summary>
	/// RequestMyData, the only place in this class that raises onUserAuthenticated, always passes
	/// true.
	/// </summary>
	public delegate void OnUserAuthenticatedDelegate(bool hideLoader = true);
	public delegate void OnLoginFailedDelegate(string error);
	public delegate void OnShareDoneDelegate();

	public event OnUserAuthenticatedDelegate onUserAuthenticated;
	public event OnLoginFailedDelegate onLoginFailed;
	public event OnShareDoneDelegate onShareDone;

	public string UserId {
		get { return _userId; }
		set { _userId = value; }
	}

	public string FirstName {
		get { return _firstName; }
		set { _firstName = value; }
	}

	private static FacebookController _instance;

	/// <summary>
	/// AddComponent runs OnEnable, which subscribes to the plugin events, before Init sets up the
	/// plugin and pendingPosts. Init runs only on this path, so the queue and plugin setup exist
	/// only for an instance created here.
	/// </summary>
	public static FacebookController Instance {
		get {
						if (_instance == null) {
								GameObject go = new GameObject ("_FacebookController");
								DontDestroyOnLoad (go);
								_instance = go.AddComponent<FacebookController> ();
								_instance.Init ();
						}

						return _instance;
				}
	}

	/// <summary>
	/// True from LoginWithPublishPermissions until the next session-opened or login-failed event;
	/// it tells those handlers to send pendingPosts instead of loading the user's data.
	/// </summary>
	private bool askPublishPermissions;

	/// <summary>
	/// Backend posts waiting for publish permission; the Do...Call methods fill it and
	/// ProcessPendingRequests empties it once publishAllowed is cached as 1.
	/// </summary>
	private List<FBPostRequest> pendingPosts;



	private void OnDestroy()
	{
		pendingPosts = null;

		// Only the current singleton clears _instance, so destroying a second component leaves the
		// real one reachable; once cleared, the Instance getter builds a fresh controller.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void Init()
	{
		FBAPPID = "YOUR_FACEBOOK_APP_ID";

		pendingPosts = new List<FBPostRequest>();

		// Open the preloaded Facebook Session
		FacebookAndroid.init(true);

	}


	/**
	 * FRIENDS MANIPULATION
	 */ 
	public void GetFBFriends(){

		// Expects {data: [{id, name, picture: {data: {url}}}]} and stores each friend in
		// facebook_friends and, merged, in friends. A request error logs the user out entirely,
		// whereas GetFBInvitableFriends only reports it.
		Facebook.instance.graphRequest("/me/friends?fields=id,name,picture",HTTPVerb.GET, delegate ( string error, object obj ) 
		                               {
			if (error != null)
			{
				// Error
				AppModel.Instance.SendStats_error("facebook", "[FacebookController] [GetFBFriends] Request error. Message = "+error);
				FbLogout ();
				return;
			}
			
			// null means failure
			if (obj == null)
			{
				Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
				return;
			}

			Dictionary<string, object> data = obj as Dictionary<string, object>;
			IList list = data["data"] as IList;
			if (list == null)
			{
				Debug.LogWarning("[FacebookController] [GetFBFriends] LIST is NULL");
				return;
			}

			// Both dictionaries are created on demand so the loop and AddToFriendsIfNotExists can
			// add to them.
			if(PlayerModel.Instance.facebook_friends==null){
				PlayerModel.Instance.facebook_friends = new Dictionary<string, UserVO>();
			}
			
			if(PlayerModel.Instance.friends==null){
				PlayerModel.Instance.friends = new Dictionary<string, UserVO>();
			}
			
			for(int k=0;k<list.Count;k++){
				Dictionary<string, object> friend = list[k] as Dictionary<string, object>;
				string id = friend["id"].ToString();
				string name = friend["name"].ToString();
				
				UserVO vo = new UserVO();
				vo.is_friend=true;
				vo.user_id  = id;
				vo.username = name;
				
 				Dictionary<string, object> picturesObject = friend["picture"] as Dictionary<string, object>;
				Dictionary<string, object> dataObject = picturesObject["data"] as Dictionary<string, object>;
				
				vo.photo_Path = dataObject["url"].ToString();
				
				PlayerModel.Instance.facebook_friends.Add(vo.user_id, vo);
				
				AddToFriendsIfNotExists(vo);
			}
		});

	}


	public void GetFBInvitableFriends(){
		
		// Parses the response the same way as GetFBFriends, but fills facebook_friends and
		// random_friends and leaves friends untouched; is_friend is still set to true.
		Facebook.instance.graphRequest("/me/invitable_friends?fields=id,name,picture",HTTPVerb.GET, delegate ( string error, object obj ) 
		                               {
			if (error != null)
			{
				// Error
				AppModel.Instance.SendStats_error("facebook", "[FacebookController] [GetFBFriends] Request error. Message = "+error);
				return;
			}
			
			// null means failure
			if (obj == null)
			{
				Debug.LogWarning("[FacebookController] [GetFBFriends] Answer object is NULL");
				return;
			}
			
			Dictionary<string, object> data = obj as Dictionary<string, object>;
			IList list = data["data"] as IList;
			if (list == null)
			{
				Debug.LogWarning("[FacebookController] [GetFBFriends] LIST is NULL");
				return;
			}
			
			if(PlayerModel.Instance.facebook_friends==null){
				PlayerModel.Instance.facebook_friends = new Dictionary<string, UserVO>();
			}
			
			if(PlayerModel.Instance.random_friends==null){
				PlayerModel.Instance.random_friends = new Dictionary<string, UserVO>();
			}
			
			for(int k=0;k<list.Count;k++){
				Dictionary<string, object> friend = list[k] as Dictionary<string, object>;
				string id = friend["id"].ToString();
				string name = friend["name"].ToString();
				
				UserVO vo = new UserVO();
				vo.is_friend=true;
				vo.user_id  = id;
				vo.username = name;
				
				Dictionary<string, object> picturesObject = friend["picture"] as Dictionary<string, object>;
				Dictionary<string, object> dataObject = picturesObject["data"] as Dictionary<string, object>;
				
				vo.photo_Path = dataObject["url"].ToString();
				
				PlayerModel.Instance.facebook_friends.Add(vo.user_id, vo);
				PlayerModel.Instance.random_friends.Add(vo.user_id, vo);
			}
		});
		
	}


	/// <summary>
	/// Keeps an existing friends entry and only refreshes its photo_Path, so other fields already
	/// on that UserVO survive; users not yet present are added as they are. This method needs
	/// PlayerModel.friends to be non-null, which GetFBFriends ensures before calling it.
	/// </summary>
	private void AddToFriendsIfNotExists(UserVO friend)
	{
		// Check cross friends if user exits in it. if not, add him in it.
		if(!PlayerModel.Instance.friends.ContainsKey(friend.user_id)){
			PlayerModel.Instance.friends.Add(friend.user_id, friend);
		}
		else
		{
			PlayerModel.Instance.friends[friend.user_id].photo_Path = friend.photo_Path;
		}
	}

	public string GetAccessToken(){
		return FacebookAndroid.getAccessToken();
	}

	public bool isSessionValid(){
		return FacebookAndroid.isSessionValid();
	}

	public bool isPublishAllowed(){
		// A missing key counts as not allowed, and only the stored value 1 counts as allowed.
		return PlayerPrefs.HasKey("publishAllowed") ? PlayerPrefs.GetInt("publishAllowed") == 1 : false;
	}
	
	/// <summary>
	/// Does nothing without a valid session or once the cache says allowed, so a cached 1 is not
	/// re-checked here. Otherwise it stores 1 if publish_actions is among the session permissions
	/// and 0 if not.
	/// </summary>
	private void CheckPublishPermissions(){
		if(isSessionValid()){
			if(!isPublishAllowed()){			
				var permissions = FacebookAndroid.getSessionPermissions();
				
				int allowed = 0;
				
				foreach( string p in permissions )
				{
					if(p == "publish_actions"){
						allowed = 1;
						break;
					}
				}
				PlayerPrefs.SetInt("publishAllowed", allowed);
			}
		}
	}
	
	/// <summary>
	/// askPublishPermissions routes the event that follows the dialog to ProcessPendingRequests.
	/// Because publishAllowed is stored as 1 when the dialog is requested, the session-opened
	/// handler skips the permission query and then sends the queue.
	/// </summary>
	public void LoginWithPublishPermissions(){
		if(!isPublishAllowed()){
			askPublishPermissions = true;

			string[] perms = new string[]{"publish_actions"};
			FacebookAndroid.loginWithPublishPermissions(perms);

			PlayerPrefs.SetInt("publishAllowed", 1);
		}
	}

	/// <summary>
	/// UserId is empty until RequestMyData succeeds, which leaves an empty path segment in this URL
	/// and in LeaderboardURL.
	/// </summary>
	public string OnlineBuddiesURL(){
		return "https://www.social-services.example/fb_graph3/index.php/friends/onlineFriends/"+UserId+"/"+GetAccessToken();
	}
	public string FacebookFriendsURL(){
		return "https://www.social-services.example/return_fb_friends.php?access_token="+GetAccessToken();
	}
	public string LeaderboardURL(){
		return "https://www.social-services.example/fb_graph3/index.php/leaderboard/get_leaderboard/"+UserId+"/"+GetAccessToken();
	}

	#region FB Events
	
	/// <summary>
	/// These are static plugin events, so OnDisable must remove every handler to stop a disabled or
	/// destroyed controller from being called.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impoprtant events if you want to receive updates on the success/failure/cancellation states.

		// Facebook events
		FacebookManager.sessionOpenedEvent += OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent += OnLoginFailedEvent;
		FacebookManager.preLoginSucceededEvent += OnPreLoginSucceededEvent;
		FacebookManager.graphRequestCompletedEvent += OnGraphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent += OnFacebookCustomRequestFailed;
	}
	
	
	void OnDisable()
	{
		// Remove all the listeners if they were added
		
		// Facebook events
		FacebookManager.sessionOpenedEvent -= OnSessionOpenedEvent;
		FacebookManager.loginFailedEvent -= OnLoginFailedEvent;
		FacebookManager.preLoginSucceededEvent -= OnPreLoginSucceededEvent;
		FacebookManager.graphRequestCompletedEvent -= OnGraphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent -= OnFacebookCustomRequestFailed;
	}

	/// <summary>
	/// Only starts the login; the outcome arrives through OnSessionOpenedEvent or
	/// OnLoginFailedEvent.
	/// </summary>
	public void Login(){
		string[] permissions = new string[] { "public_profile", "email", "user_friends" };
		Prime31.FacebookAndroid.loginWithReadPermissions( permissions );
	}

	public void Logout(){
				FacebookAndroid.logout();
		}

	/// <summary>
	/// Stores guest as the user type and empties the saved user id and first name, using keys
	/// suffixed with the app version. It then destroys the model objects found by name and reloads
	/// the Start scene. This controller is not destroyed, so it remains the singleton after the
	/// reload.
	/// </summary>
	public void FbLogout(){
		Logout ();

		PlayerModel.Instance.fb_token = "_";
		AppModel.Instance.user_type = "guest";
		
		PlayerPrefs.SetString("s_t_type" + AppConfig.Instance.app_version, "guest");
		PlayerPrefs.SetString("s_t_user_id" + AppConfig.Instance.app_version, string.Empty);
		PlayerPrefs.SetString("s_t_first_name" + AppConfig.Instance.app_version, string.Empty);
		
		// Destroy all models + relaunch App.
		GameObject model = GameObject.Find("AppConfig");
		Destroy(model);
		
		model = GameObject.Find("AppModel");
		Destroy(model);
		
		model = GameObject.Find("ChronoModel");
		Destroy(model);
		
		model = GameObject.Find("LevelModel");
		Destroy(model);
		
		model = GameObject.Find("PlayerModel");
		Destroy(model);
		
		model = GameObject.Find("TextUtil");
		Destroy(model);
		
		Application.LoadLevel("Start");
	}

	
	void OnSessionOpenedEvent()
	{
		Debug.Log("[FacebookController][OnSessionOpenedEvent] Is session valid: " + FacebookAndroid.isSessionValid());
		
		// CheckPublishPermissions runs first so the cached flag reflects the new session before
		// the queue is tried. Otherwise the profile is loaded, and RequestMyData raises
		// onUserAuthenticated.
		if (FacebookAndroid.isSessionValid()) {
			CheckPublishPermissions();
			Debug.Log("[FacebookController][OnSessionOpenedEvent] askPublishPermissions = "+askPublishPermissions);
			if(askPublishPermissions){
				askPublishPermissions = false;
				ProcessPendingRequests();
			}else{
				RequestMyData();
			}
		} else {
			Debug.Log("Cannot connect to Facebook! Please check your Internet connection and re-start application...");
		}
	}
	
	void OnPreLoginSucceededEvent()
	{
	}
	
	void OnLoginFailedEvent( P31Error error )
	{
		Debug.Log("[FacebookController] [OnLoginFailedEvent] msg = '"+error.message+"'");
		// If the read session is still valid, a failed publish-permission request still goes to
		// ProcessPendingRequests. That method sends the queue when the flag is cached as 1 and
		// otherwise calls LoginWithPublishPermissions again. Any other failure is handed to
		// onLoginFailed.
		if(FacebookAndroid.isSessionValid() && askPublishPermissions){
			askPublishPermissions = false;
			ProcessPendingRequests();
		}else{
			if(onLoginFailed!=null)
				onLoginFailed(error.message);
		}

	}
	
	
	void OnGraphRequestCompletedEvent( object obj )
	{
	
	}

	/// <summary>
	/// Every graph request failure the plugin reports raises onShareDone, so its listeners are
	/// notified on errors as well.
	/// </summary>
	void OnFacebookCustomRequestFailed( P31Error error ){
		if(onShareDone!=null)
			onShareDone();
	}
	
	
	#endregion

	public void RequestMyData(){
		Debug.Log("RequestMyData");
		// On error the user is logged out. On success the id and first name are stored both here
		// and on PlayerModel.player before onUserAuthenticated(true) is raised.
		Facebook.instance.getMe(delegate( string error, FacebookMeResult result ) {
			
			if(error!=null){
				AppModel.Instance.SendStats_error("facebook", "Request for user's data is failed! - error: "+error);
				FbLogout();
				return;
			}
			
			// null means failure
			if( result == null )
			{
				AppModel.Instance.SendStats_error("facebook", "'me' Graph Request failed: result=" + result);
				return;
			}

			FacebookMeResult data = Json.decodeObject<FacebookMeResult>(result, null);

			_userId = data.id;
			
			_firstName = result.first_name;
			
			Debug.Log("[FacebookController] [RequestMyData] set _userId to ["+_userId+"] _firstName="+this._firstName);

			PlayerModel.Instance.player.user_id  = _userId;
			PlayerModel.Instance.player.username = _firstName;
			
			Debug.Log("[FacebookController] [RequestMyData] onUserAuthenticated - "+(onUserAuthenticated!=null));
			if(onUserAuthenticated != null){
				onUserAuthenticated(true);
			}
		});
	}
	
	/// Facebook SHARE Request (Feed dialog)
	
	public void PostFriendPassed(string levelId, string friendID){
		FacebookShareContent content = new FacebookShareContent {
			contentURL = "https://apps.facebook.com/solitaireatlantis/",
			quote = "Catch up - I just passed you in level " + levelId
		};
		
		// Only opens the plugin's share dialog; nothing here waits for or records the result.
		FacebookAndroid.showFacebookShareDialog( content );
	}

	public void ShowInviteFriends(){
		FacebookShareContent content = new FacebookShareContent {
			contentURL = "https://apps.facebook.com/solitaireatlantis/",
			quote = "Unravel the mystery of the cards! Play Solitaire Atlantis!"
		};
		FacebookAndroid.showFacebookShareDialog( content );
	}

	public void InviteGivenFriend(string fbUserId){
		FacebookShareContent content = new FacebookShareContent {
			contentURL = "https://apps.facebook.com/solitaireatlantis/",
			quote = "Unravel the mystery of the cards! Play Solitaire Atlantis!"
		};
		
		// Shows the same share content as ShowInviteFriends.
		FacebookAndroid.showFacebookShareDialog( content );
	}

	public void SendGift(string friend_to_invite, string gift_name){
		// friend_to_invite is a comma-separated list of ids; for example, "12,34" becomes the
		// recipients ["12","34"].
		List<string> friend_array = new List<string>(friend_to_invite.Split(','));

		FacebookGameRequestContent content = new FacebookGameRequestContent{
			recipients = friend_array,
			title = "Send Free Gifts to Your Friends",
			message = "Unravel the mystery of the cards! Play Solitaire Atlantis",
			data = "{\"data\": {\"gift\": \"" + gift_name + "\", \"qty\": 1 } }",
			frictionlessRequestsEnabled = true
		};
	
		FacebookAndroid.showGameRequestDialog(content);
	}

	/// <summary>
	/// Fetches the user's app requests and passes them to UpdateGifts. Errors and null answers
	/// return without a call, leaving gifts_pending as it was.
	/// </summary>
	public void GetActualGifts(){
		//GET pending gifts
		string access_token = FacebookAndroid.getAccessToken();
				
		Facebook.instance.graphRequest("me/apprequests?access_token="+access_token, HTTPVerb.GET, delegate ( string error, object obj ) 
		{
			if (error != null)
			{
				return;
			}
			
			// null means failure
			if (obj == null)
			{
				return;
			}
			
			var dict = obj as Dictionary<string, object>;

			UpdateGifts(dict);
		});
		
	}

	/// <summary>
	/// With permission cached, each queued post starts its own WWW coroutine with its url and form
	/// already passed in, so clearing the list afterwards does not affect them. Without permission,
	/// the permission login starts and the queue waits for the session-opened handler.
	/// </summary>
	private void ProcessPendingRequests(){
		CheckPublishPermissions();
		
		if(isPublishAllowed()){
			if(pendingPosts.Count>0){
				for(int i=0; i<pendingPosts.Count; i++){
					StartCoroutine(DoRequestByWWW(pendingPosts[i].Url,pendingPosts[i].Data));
				}
				pendingPosts.Clear();
			}
		}else{
			LoginWithPublishPermissions();
		}
	}

	/// <summary>
	/// Deletes the request with this id by sending a POST with method=delete; the callback ignores
	/// both the error and the result.
	/// </summary>
	public void DeleteAppRequest(string request_id){
		System.Collections.Generic.Dictionary<string, object > parameters = new System.Collections.Generic.Dictionary<string, object > ();

		parameters["access_token"] = GetAccessToken();
		parameters["method"] = "delete";

		Prime31.Facebook.instance.graphRequest("/"+request_id, Prime31.HTTPVerb.POST, parameters, delegate ( string error, object obj ) 
		                                       {
			if (error != null)
			{
				return;
			}
			
			// null means failure
			if (obj == null)
			{
				return;
			}
		});
	}

	/// <summary>
	/// Posts the completed-level action directly to the Graph API with the token in the form,
	/// without using pendingPosts or checking publish permission.
	/// </summary>
	public void DoResultsGraphCall(int levelId, int score, int stars){
		String levelURL ="https://www.game-backend.example/fb_graph3/index.php/og_lander/level/"+levelId;

		System.Collections.Generic.Dictionary<string, object > parameters = new System.Collections.Generic.Dictionary<string, object > ();
		parameters["level"] = levelURL;
		parameters["stars"] = stars;
		parameters["score"] = score;

		WWWForm form = new WWWForm();
		form.AddField( "access_token", GetAccessToken() );
		form.AddField( "level", levelURL );
		form.AddField( "stars", stars );
		form.AddField( "score", score );
			
		string url = "https://graph.facebook.com/me/solitaireatlantis:complete";
		StartCoroutine( DoRequestByWWW(url, form ));
		
	}

	
	public void DoUnlockZoneCall(int zoneId){
		// Guests and users without cached publish permission are skipped, so this post is never
		// queued for them and never triggers a permission request.
		if(AppModel.Instance.user_type != "fb" || !isPublishAllowed()){
			return;
		}

			WWWForm form = new WWWForm();
			form.AddField( "token", GetAccessToken() );

			form.AddField( "zone_id", zoneId );

			string url = "https://www.game-backend.example/service_og_post.php/unlock_zone";
			pendingPosts.Add(new FBPostRequest(url, form));

		ProcessPendingRequests();

		Debug.Log("[DoUnlockZoneCall] end");
	}
	
	public void DoFriendPassedCall(string userId, int levelId){
		// Unlike DoUnlockZoneCall and DoHighscoreCall, this checks only the user type. Without
		// publish permission the post is queued, and ProcessPendingRequests starts the permission
		// login.
		if(AppModel.Instance.user_type != "fb"){
			return;
		}
		
		WWWForm form = new WWWForm();

		form.AddField( "token", GetAccessToken() );
		form.AddField( "user_id", userId );
		form.AddField( "level_id", levelId );

		string url = "https://www.game-backend.example/service_og_post.php/surpass_profile";
			
		pendingPosts.Add(new FBPostRequest(url, form));

		ProcessPendingRequests();
	}
	
	public void DoHighscoreCall(int score){
		if(AppModel.Instance.user_type != "fb" || !isPublishAllowed()){
			return;
		}

			WWWForm form = new WWWForm();

			form.AddField( "token", GetAccessToken() );

			// _userId is empty until RequestMyData has succeeded.
			form.AddField( "user_id", _userId );
			form.AddField( "score", score );


			string url = "https://www.game-backend.example/service_og_post.php/post_highscore";

			pendingPosts.Add(new FBPostRequest(url, form));

		ProcessPendingRequests();
	}

	public void DoCompleteLevelCall(int levelId, int score, int stars){
		// As in DoFriendPassedCall, only the user type is checked, so a missing permission leads
		// to queueing and a permission login.
		if(AppModel.Instance.user_type != "fb"){
			return;
		}

			WWWForm form = new WWWForm();
		form.AddField( "token", GetAccessToken() );


		form.AddField( "level_id", levelId );
			form.AddField( "score", score );
			form.AddField( "stars", stars );

			string url = "https://www.game-backend.example/service_og_post.php/complete_level";

			pendingPosts.Add(new FBPostRequest(url, form));

		ProcessPendingRequests();
	}
	
	/// <summary>
	/// Yields until the WWW request finishes; the response is not inspected.
	/// </summary>
	IEnumerator DoRequestByWWW(string url, WWWForm postData){
		WWW www = new WWW(url, postData);
		yield return www;
	}



	#region Gifts

	public void UpdateGifts(Dictionary<string, object> answer){
		// gifts_pending is rebuilt from scratch on every call, so an answer without a data key
		// leaves it empty.
		PlayerModel.Instance.gifts_pending = new List<GiftVO>();
		
		if(!answer.ContainsKey("data")){
			Debug.Log("[FacebookController] [UpdateGifts] answer does NOT have 'data' key");
			return;
		}
		
		IList list = answer["data"] as IList;

		foreach(var requestData in list) {
			Dictionary<string, object> requestDictionary = requestData as Dictionary<string, object>;
			
			if(!requestDictionary.ContainsKey("to")){
				Debug.Log("[FacebookController] [UpdateGifts] requestData does NOT have 'to' key");
				continue;
			}
			
			Dictionary<string, object> receiver = requestDictionary["to"] as Dictionary<string, object>;
			string receiverId    = receiver["id"].ToString();
			
			// Skips requests addressed to anyone else, so gifts are found only after RequestMyData
			// has set UserId.
			if(receiverId != Instance.UserId){
				continue;
			}
			
			if(!requestDictionary.ContainsKey("data")){
				Debug.Log("[FacebookController] [UpdateGifts] requestData does NOT have 'data' key");
				continue;
			}
			
			// This is the JSON string SendGift writes; {"data": {"gift": "abc", "qty": 1 } }
			// yields label abc and quantity 1.
			string giftdata = requestDictionary["data"].ToString();
			
			// parse GIFT DATA JSON
			var giftJson = JSON.Parse(giftdata);

			GiftVO gift = new GiftVO();

			// Sender
			UserVO sender;
			Dictionary<string, object> senderObj = requestDictionary["from"] as Dictionary<string, object>;
			string sender_id    = senderObj["id"].ToString();
			string sender_name  = senderObj["name"].ToString();
			
			// A known user keeps their stored details as the sender; otherwise a minimal UserVO is
			// built from the request's from field.
			sender = PlayerModel.Instance.GetUser(sender_id);
			
			if(sender == null){
				sender = new UserVO();
				sender.user_id = sender_id;
				sender.username = sender_name;
			}

			gift.sender = sender;
			
			gift.label =giftJson["data"]["gift"];

			if(string.IsNullOrEmpty(gift.label)){
				Debug.Log("[FacebookController] [UpdateGifts] JSON data Error. giftdata[data][gift] is NULL or empty");
				continue;
			}
			
			// The label is lower-cased before it is compared with the AppConfig gift constants. A
			// label that matches none of them is still added, without a name assigned here.
			gift.label = gift.label.ToLower();

			gift.request_id =  requestDictionary["id"] as string;
			gift.quantity = int.Parse((string)giftJson["data"]["qty"]);

			if (gift.label == AppConfig.Instance.GIFT_DWARF)
			{
				gift.name = TextUtil.Instance.GetText("booster_"+AppConfig.BOOST_DWARF);
			}
			else if (gift.label == AppConfig.Instance.GIFT_ELF)
			{
				gift.name = TextUtil.Instance.GetText("booster_"+AppConfig.BOOST_ELF);
			}
			else if (gift.label == AppConfig.Instance.GIFT_LIFE)
			{
				gift.name = TextUtil.Instance.GetText("gift_life");
			}
			else if (gift.label == AppConfig.Instance.GIFT_WIZARD)
			{
				gift.name = TextUtil.Instance.GetText("booster_"+AppConfig.BOOST_WIZARD);
			}
			
			// Add in Gift list for popup.
			PlayerModel.Instance.gifts_pending.Add(gift);
			
		}
		
		// Update Gift button component 
		if(AppConfig.Instance.giftsButton!=null){
			// This line is reached only when the answer had data, so the early return above leaves
			// the button count unchanged.
			AppConfig.Instance.giftsButton.SetCount();
		}
	}

	#endregion
}
