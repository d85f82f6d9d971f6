/*
 * Tracks the current and best streak, showing it in a label with a punch-scale animation and in a
 * bar that is full at 20. In bonus mode it also drives the strike animation and, once the streak
 * reaches the configured bonus count, adds the streak text and throws a batch of coins. Landed
 * coins are collected either by a click on any one of them or automatically after four seconds.
 * Both paths add the coins to the player and send one store request with the count.
 * _bonus_received allows one bonus per run until the streak drops to zero or reset is called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


// This class is added onto the game current series counter
public class SeriesCounter : MonoBehaviour {
  
  public delegate void SendEvent();
  public event SendEvent StreakCompleted;
  public GameObject counter_txt;
  public GameObject bar;
  public GameObject coin_pf;
  public GameObject streakText;
  public int streak;
  /// <summary>
  /// -1 means no streak task is pending; once max_streak reaches this value, StreakCompleted fires
  /// once and the value goes back to -1.
  /// </summary>
  public int task_value = -1;
  public int max_streak;
  public StrikeAnimation strike_animation;
  
  [HideInInspector] public bool bonus_mode;
  private bool _bonus_received = false;
  private UILabel _counter_txt;
  private UISlider _bar;
  /// <summary>
  /// Streak at which the bar is full, so a streak of 5 gives 5 / 20 = 0.25.
  /// </summary>
  private float _max_bar = 20;
  private List<GameObject> _coins;
	private RemoteManager _remote_manager;
	/// <summary>
	/// Set when coins are thrown and cleared by either collection path, so a delayed CollectCoins
	/// does nothing once a click has already collected the coins.
	/// </summary>
	private bool _execute_invoke = false;
  
  private void Start() {
    _bar = bar.GetComponent<UISlider>();
    _bar.sliderValue = 0;
    _counter_txt = counter_txt.GetComponent<UILabel>();
    _counter_txt.text = "0";
  }
  
  /// <summary>
  /// Negative values are clamped to 0; undo_mode still marks the bonus as received but throws no
  /// coins.
  /// </summary>
  public void UpdateStreak(int s, bool undo_mode = false) {
    if (s <= 0) {
      s = 0;
      strike_animation.enabled = false;
    }
    
    if(bonus_mode){
	    // The strike animation switches on at 5 or more and its power follows the streak; outside
	    // bonus mode it is always off.
	    if (s >= 5 && !strike_animation.enabled) {
	      strike_animation.enabled = true;
	    }
        strike_animation.power = s;
    }
    else {
    strike_animation.enabled = false;
    }
    if (s > 0) {
      // The punch animation runs only when the shown number changes; UpdateCounter writes the new
      // text after 0.25 s.
      if(_counter_txt.text != s.ToString()){
        StartCoroutine(UpdateCounter(s));
      }
      else {
        _counter_txt.text = s.ToString();
      }
    }
    else {
      _counter_txt.text = s.ToString();
    }
    
    streak = s;
    // max_streak only grows, and the task check runs only on a new best.
    if (s > max_streak) {
      max_streak = s;
      if (task_value != -1 && max_streak >= task_value) {StreakCompleted(); task_value = -1;}
    }
    // Float division keeps the fraction; a streak of 30 gives 1.5, which the next check caps at 1.
    _bar.sliderValue = streak/_max_bar;
    if (streak > _max_bar) {
      _bar.sliderValue = 1;
    }
    if(bonus_mode){
      // In bonus mode, a drop to zero rearms the bonus for the next run.
      if (streak == 0) {
        _bonus_received = false;
      }
      if (streak >= AppConfig.Instance.STREAK_BONUS_COUNT && !_bonus_received) {
        GameObject streak_text_go = NGUITools.AddChild(gameObject.transform.parent.gameObject, streakText);
        _bonus_received = true;
        if (!undo_mode) {
          _coins = new List<GameObject>();
          // Each BonusAnim call schedules its own CollectCoins. The first one to run collects
          // every coin and clears the flag, so the rest do nothing.
          for (int i = 0; i < AppConfig.Instance.STREAK_BONUS_COINS_QUANTITY; i++) {BonusAnim();}
        }
      }
    }
  }
  

  private IEnumerator UpdateCounter(int s) {
    Hashtable settings = new Hashtable();
    settings.Add( "amount", new Vector3(30, 30, 0) * AppConfig.Instance.dialogsMulty );
    settings.Add( "time", 1.5f);
    settings.Add( "islocal", true);
    iTween.PunchScale(_counter_txt.gameObject, settings);
    yield return new WaitForSeconds(0.25f);
    _counter_txt.text = s.ToString();
  }
  
	/// <summary>
	/// Each coin starts 90 to 170 units (times dialogsMulty) above its landing spot. It lands at a
	/// random x from -150 to -1, scaled the same way, with y at 20.
	/// </summary>
	private void BonusAnim() {
	  GameObject coin = NGUITools.AddChild(gameObject, coin_pf);
	  _coins.Add(coin);
	  coin.transform.localScale = new Vector3(0.5f, 0.5f, 0);
	  Vector3 pos = new Vector3(UnityEngine.Random.Range(-150, 0), 20, 0) * AppConfig.Instance.dialogsMulty;
	  coin.transform.localPosition = new Vector3(pos.x, UnityEngine.Random.Range(pos.y+90 * AppConfig.Instance.dialogsMulty , pos.y+170 * AppConfig.Instance.dialogsMulty), 0);
	  TweenPosition tween = TweenPosition.Begin(coin, 0.3f, pos);
	  // Range(0, 20) on ints gives 0–19, so the delays run from 0 to 0.38 s in steps of 0.02 s.
	  tween.delay = UnityEngine.Random.Range(0, 20) * 0.02f;
	  tween.onFinished += OnThrowCoinFinished;
    _execute_invoke = true;
    Invoke("CollectCoins", 4f);
	}
	
  private void CollectCoins() {
    if (_execute_invoke) {
    for (int i = 0; i < _coins.Count; i++) {
		  GameObject coin = _coins[i];
		  ClickSender sender = coin.GetComponent<ClickSender>();
		  sender.MouseClick -= CollectCoinsClick;
		  // Each coin flies to the top centre while it fades, and RemoveGO destroys it on arrival.
		  TweenPosition tween = TweenPosition.Begin(coin, 0.8f, new Vector3(Screen.width * 0.5f, Screen.height, 0));
		  TweenAlpha tween_a = TweenAlpha.Begin(coin, 0.7f, 0);
		  tween.onFinished += RemoveGO;
		  PlayerModel.Instance.player.coins++;
	  }
		AddCoinsDatabase(_coins.Count);
		PlayerModel.Instance.Updated();
		_execute_invoke = false;
    }
  }

	/// <summary>
	/// A coin becomes clickable only after its drop tween ends; its click event carries the coin
	/// itself.
	/// </summary>
	private void OnThrowCoinFinished(UITweener tween) {
		TweenPosition pos_tween = tween.gameObject.GetComponent<TweenPosition>();
		if (pos_tween != null) {
			tween.onFinished -= OnThrowCoinFinished;
			ClickSender sender = tween.gameObject.GetComponent<ClickSender>();
			sender.click_sender_event = new ClickSenderEvent();
			sender.click_sender_event.clicked_game_object = tween.gameObject;
			sender.MouseClick += CollectCoinsClick;
		}
	}
	
	/// <summary>
	/// A click on any landed coin collects the whole batch, and clearing the flag cancels the
	/// scheduled automatic collection.
	/// </summary>
	private void CollectCoinsClick(ClickSenderEvent cse) {
  	_execute_invoke = false;
    for (int i = 0; i < _coins.Count; i++) {
		  GameObject coin = _coins[i];
		  ClickSender sender = coin.GetComponent<ClickSender>();
		  sender.MouseClick -= CollectCoinsClick;
		  TweenPosition tween = TweenPosition.Begin(coin, 0.8f, new Vector3(Screen.width * 0.5f, Screen.height, 0));
		  TweenAlpha tween_a = TweenAlpha.Begin(coin, 0.7f, 0);
		  tween.onFinished += RemoveGO;
		  PlayerModel.Instance.player.coins++;
	  }
		AddCoinsDatabase(_coins.Count);
		PlayerModel.Instance.Updated();
	}

  private void RemoveGO(UITweener ui_tween) {
    Destroy(ui_tween.gameObject);
  }
	
	
	
	/// <summary>
	/// The RemoteManager is fetched and given its headers and gateway URL on the first call, then
	/// reused.
	/// </summary>
	private void AddCoinsDatabase(int quantity) {
		if (_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		Amf.Amf3Array request_data = new Amf.Amf3Array();
		request_data.DenseArray.Add(0); //chips id
		request_data.DenseArray.Add(quantity);

		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.ADD_CASH_COINS_METHOD, request_data);
		request.successHandler += OnAddCoinsSuccess;
		request.failHandler += OnAddCoinsFail;
		_remote_manager.Call(request);
	}
	
	private void OnAddCoinsSuccess(object data) {
		if (data != null) {
			object response_data = ((AMFResponse)data).body.Content; 
		}
	}
	/// <summary>
	/// A failed request only shows the connection_problem panel.
	/// </summary>
	private void OnAddCoinsFail(object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
  
  
  /// <summary>
  /// Clears the counts only; the label, bar and bonus_mode keep their state.
  /// </summary>
  public void reset() {
    max_streak = 0;
    streak = 0;
    _bonus_received = false;
  }
  
  /// <summary>
  /// Nothing in this class turns bonus mode off again.
  /// </summary>
  public void turnBonus() {
    bonus_mode = true;
  }
}
