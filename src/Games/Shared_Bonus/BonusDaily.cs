/*
 * Runs the daily bonus popup. Start fills the labels, grays the day slots past the player's
 * consecutive-day count, and adds up the coin reward: the per-day amounts for days reached, the
 * booster extra if owned, and the flat daily bonus. Start then sends that total to the server
 * through an AMF request. Update watches for the booster being bought while the popup is open and
 * sends the extra on its own. CollectAndClose locks both buttons and flies three coins; the last
 * coin calls FinishCoinsFly, which credits the local player model and hides the popup, so the
 * server is credited at Start and the local model only at finish.
 */
using System;
using System.Collections;
using Amf;
using UnityEngine;

public class BonusDaily : MonoBehaviour {
	
	public GameObject pop_ups_controller_go = null;
	public GameObject label_txt_go = null;
	public GameObject close_btn_go = null;
	public GameObject collect_btn_go = null;
	public GameObject slot_1_go = null;
	public GameObject slot_2_go = null;
	public GameObject slot_3_go = null;
	public GameObject slot_4_go = null;
	public GameObject slot_5_go = null;
	public GameObject doub_daily_go = null;
	public GameObject daily_bonus_txt_go = null;
	public GameObject daily_amount_txt_go = null;
	
	public GameObject coinPrefab;
	
	/// <summary>
	/// Assigned only in Show, so OnBuy and CollectAndClose rely on Show having run before a click.
	/// </summary>
	private PopUpsControllerBase _pop_ups_controller;
	private UILabel _label_txt;
	private int _consecutive_days;
	private GameObject[] _slots;
	/// <summary>
	/// Stays 0 unless the player has five or more consecutive days, when it becomes 1.
	/// </summary>
	private int _total_cash = 0;
	private int _total_coins = 0;
	
	private RemoteManager _remote_manager;
	
	void Start()
	{
		_label_txt = label_txt_go.GetComponent<UILabel>();
		_slots = new GameObject[] { slot_1_go, slot_2_go, slot_3_go, slot_4_go, slot_5_go };
		
		ClickSender _close_btn_click_sender = close_btn_go.GetComponent <ClickSender>();
		_close_btn_click_sender.MouseClick += CollectAndClose;
		
		ClickSender _collect_btn_click_sender = collect_btn_go.GetComponent <ClickSender>();
		_collect_btn_click_sender.MouseClick += CollectAndClose;
		
		_label_txt.text = TextUtil.Instance.GetText ("label_bonus");
		_label_txt.MakePixelPerfect ();
		_collect_btn_click_sender.SetLabel(TextUtil.Instance.GetText ("btn_collectBonus"), string.Empty);
		
		UILabel _label = daily_bonus_txt_go.GetComponent<UILabel>();
		_label.text = TextUtil.Instance.GetText ("text_dailyBonus");
		_label.MakePixelPerfect ();
		
		_label = daily_amount_txt_go.GetComponent<UILabel>();
		_label.text = AppConfig.Instance.DAILY_BONUS.ToString();
		
		_consecutive_days = AppModel.Instance.consecutive_days;
		// Caps the streak at five slots and grants one cash. With a streak of 7 all five slots
		// light up and _total_cash is 1.
		if(_consecutive_days >= 5) {
			_consecutive_days = 5;
			_total_cash = 1;
		}
		
		// Slot i shows DAY_COINS_BONUS*i even when grayed, but only reached days count toward the
		// total. With a streak of 3 and D as the per-day bonus, slots 4 and 5 are grayed and coins
		// are D*(1+2+3) = 6D.
		for(int i=1;i<6;i++) {
			DailyBonusSlot _slot = _slots[i-1].GetComponent<DailyBonusSlot>();
			_label = _slot.label_3_txt_go.GetComponent<UILabel>();			
			_label.text = string.Empty + (AppConfig.Instance.DAY_COINS_BONUS * i);
			if(i > _consecutive_days) {
				_slot.GrayMe(true);
			} else {
				_slot.GrayMe(false);
				_total_coins +=  (AppConfig.Instance.DAY_COINS_BONUS * i);
			}
		}
		
		DoubleDailyBonus _double_bonus = doub_daily_go.GetComponent<DoubleDailyBonus>();
		// If the booster is not owned, its buy button routes through OnBuy with the booster id and
		// the "permanent_booster" panel, and Update later adds the extra once the quantity becomes
		// positive.
		if(AppModel.Instance.items_library[AppConfig.Instance.BOOSTER_COINS].quantity > 0) {
			_double_bonus.Owned();
			_total_coins += AppConfig.Instance.POWERUP_BONUS;
		} else {
			_double_bonus.NotOwned();
			ClickSender _buy_btn_cs = _double_bonus.buy_btn_go.GetComponent<ClickSender>();
			_buy_btn_cs.click_sender_event.id = AppConfig.Instance.BOOSTER_COINS;
			_buy_btn_cs.click_sender_event.panel_id = "permanent_booster";
			_buy_btn_cs.MouseClick += OnBuy;
		}
		
		_total_coins += AppConfig.Instance.DAILY_BONUS;
		_collect_btn_click_sender.SetLabel(TextUtil.Instance.GetText ("btn_collectBonus"), string.Empty + _total_coins);
		
		// The server is credited as soon as the popup starts, before the player presses collect.
		AddCashCoins(_total_cash, _total_coins);
	}
	
	void Show()
	{
		if(_pop_ups_controller == null) {
			_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerBase>();
		}
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE() {
		// Places the panel half a screen width to the right, scaled by pixelSize, then waits a
		// frame before tweening it back to x = 0 over 0.3 s.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize, 0, -15);
		yield return new WaitForEndOfFrame();
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -15F));
		settings.Add("islocal", true);
		settings.Add("time", 0.3F);
		settings.Add("easetype", iTween.EaseType.linear);
            iTween.MoveTo(gameObject, settings);
		UILabel ui_label = daily_bonus_txt_go.GetComponent<UILabel>();
		ui_label.MakePixelPerfect ();
	}
	
	void AddCashCoins(int cash, int coins) {
		
		// The remote manager and its headers are set up once and reused for every later call.
		if(_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		// The server method receives cash first, then coins.
		Amf3Array arguments = new Amf3Array();
		arguments.DenseArray.Add(cash);
		arguments.DenseArray.Add(coins);
			
		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.ADD_CASH_COINS_METHOD, arguments);
		request.successHandler += OnAddCoinsSuccess;
		request.failHandler += OnAddCoinsFail;
		_remote_manager.Call(request);
	}
	
	void OnAddCoinsSuccess(object data)
	{
		if(data == null) {
		} else {
			var _data = ((AMFResponse)data).body.Content;
		}
	}
	
	void OnAddCoinsFail(object data)
	{
		// Failure only shows a panel; FinishCoinsFly still adds the full totals to the local
		// model.
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	void Update() {
		DoubleDailyBonus _double_bonus = doub_daily_go.GetComponent<DoubleDailyBonus>();
		// The owned flag, set by Owned(), keeps this branch from running more than once per
		// purchase. Only POWERUP_BONUS is sent because the Start request did not include it.
		if(AppModel.Instance.items_library[AppConfig.Instance.BOOSTER_COINS].quantity > 0 && !_double_bonus.owned) {
			_double_bonus.Owned();
			_total_coins += AppConfig.Instance.POWERUP_BONUS;
			AddCashCoins(0, AppConfig.Instance.POWERUP_BONUS);
			ClickSender _collect_btn_click_sender = collect_btn_go.GetComponent<ClickSender>();
			_collect_btn_click_sender.SetLabel(TextUtil.Instance.GetText ("btn_collectBonus"), string.Empty + _total_coins);
		}
	}
	
	void OnBuy(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		_pop_ups_controller.ShowPanel(cse);
	}
	
	void CollectAndClose(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source) {
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		
		
		ClickSender _collect_btn_cs = collect_btn_go.GetComponent<ClickSender>();
		// Locking both buttons keeps a second click from spawning more coins and scheduling
		// another FinishCoinsFly, which would credit twice.
		_collect_btn_cs.is_locked = true;
		close_btn_go.GetComponent<ClickSender>().is_locked = true;
		
		Vector3 _from = collect_btn_go.transform.localPosition;
		_from.z = -50;
		// The target is toward the upper-left, scaled by pixelSize, and both ends sit at z = -50.
		Vector3 _to = new Vector3(-Screen.width*0.5f, Screen.height*0.7f, 0) * AppConfig.Instance.pixelSize;
		_to.z = -50;
		
		GameObject _coin;
		_coin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		_coin.GetComponent<UISprite>().MakePixelPerfect();
		_coin.transform.localPosition = _from;
		Hashtable settings_a = new Hashtable();
            settings_a.Add("position", _to);
            settings_a.Add("islocal", true);
            settings_a.Add("time", 0.5F);
            iTween.MoveTo(_coin, settings_a);
		
		// The second and third coins start 0.1 s and 0.2 s later. Only the third has an
		// oncomplete, so FinishCoinsFly fires about 0.7 s after the click.
		_coin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		_coin.GetComponent<UISprite>().MakePixelPerfect();
		_coin.transform.localPosition = _from;
		Hashtable settings_b = new Hashtable();
		settings_b.Add("position", _to);
		settings_b.Add("islocal", true);
		settings_b.Add("time", 0.5F);
		settings_b.Add("delay", 0.1f);
        iTween.MoveTo(_coin, settings_b);
		
		_coin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		_coin.GetComponent<UISprite>().MakePixelPerfect();
		_coin.transform.localPosition = _from;
		Hashtable settings_c = new Hashtable();
		settings_c.Add("position", _to);
		settings_c.Add("islocal", true);
		settings_c.Add("time", 0.5F);
		settings_c.Add("delay", 0.2f);
		settings_c.Add("oncomplete", "FinishCoinsFly");
        settings_c.Add("oncompletetarget", gameObject);
        iTween.MoveTo(_coin, settings_c);
	}
	
	void FinishCoinsFly() {
		// Adds the same totals that were sent to the server, including any booster extra added in
		// Update.
		PlayerModel.Instance.player.coins += _total_coins;
		PlayerModel.Instance.player.cash += _total_cash;
		PlayerModel.Instance.Updated();
		NGUITools.SetActive(gameObject, false);
	}
}
