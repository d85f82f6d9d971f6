/*
 * Show resets the panel and wires every button. Clicks then go through SelectBooster (choose,
 * leave out or buy) and Play. Play's server calls chain through OnRemoveLifeSuccess to StartLevel,
 * and any failed reply ends in OnFail. These steps share _selected (the chosen items, in the order
 * the slots show them), _free (chosen items the player does not own) and _buying, which blocks
 * booster and Play clicks while a purchase waits for its reply.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Amf;

// The pre-level pop-up ("pre_level_puzzle" / "pre_level_puzzle_tablet"), shown by the map's pop-up controller for
// LevelModel.current_level. Five booster buttons (booster_1..5 = extra cards, extra joker, save card, wild card, extra time):
// an owned booster is chosen, a click on a chosen one leaves it out, a click on one not owned buys it with coins.
// The chosen boosters are shown in the booster slots. Play takes a life (LIVE_SERVICE), uses up the chosen boosters
// (REMOVE_ITEMS_METHOD), puts them in LevelModel.prelevel_boosters and loads "LevelScene". On levels 5, 10, 20 and 54,
// when not yet passed, the booster tutorial runs and its booster is free.
public class PreLevelPuzzle : MonoBehaviour
{
	public GameObject pop_ups_controller;
	public UILabel label_txt;
	public GameObject close_btn;
	public GameObject play_btn;
	
	public BoosterSelector booster_1;
	public BoosterSelector booster_2;
	public BoosterSelector booster_3;
	public BoosterSelector booster_4;
	public BoosterSelector booster_5;
	
	public BoosterSlot[] booster_slots;
	
	public PreLevelTutorialPanelManager tutorial;
	
	public bool tablet_mode;
	
	private PopUpsController _pop_ups_controller;
	private RemoteManager _remote_manager;
	
	private BoosterSelector[] _boosters;
	private string[] _booster_names;
	private List<ItemVO> _selected = new List<ItemVO>();
	/// <summary>
	/// Items in _free are neither reported as used to the server nor taken off the player's stock.
	/// </summary>
	private List<ItemVO> _free = new List<ItemVO>();
	private bool _tutorial_mode;
	/// <summary>
	/// Set from the purchase request until its reply; _buying_idx names the button to choose on
	/// success.
	/// </summary>
	private ItemVO _buying;
	private int _buying_idx;
	
	void Show()
	{
		_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController>();
		
		_boosters = new BoosterSelector[] {booster_1, booster_2, booster_3, booster_4, booster_5};
		_booster_names = new string[] {AppConfig.BOOST_EXTRA_CARDS, AppConfig.BOOST_EXTRA_JOKER, AppConfig.BOOST_SAVE_CARD,
			AppConfig.BOOST_WILD_CARD, AppConfig.BOOST_EXTRA_TIME};
		
		// Show runs on every opening, so the previous opening's choices and purchase state are
		// cleared.
		_selected.Clear();
		_free.Clear();
		_tutorial_mode = false;
		_buying = null;
		
		int level = LevelModel.Instance.current_level;
		label_txt.text = TextUtil.Instance.GetText("text_level") + " " + level;
		
		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		// Removing before adding keeps one handler per button however often the panel is shown.
		click_sender.MouseClick -= CloseMe;
		click_sender.MouseClick += CloseMe;
		
		click_sender = play_btn.GetComponent<ClickSender>();
		click_sender.SetLabel(TextUtil.Instance.GetText("btn_play"), "");
		click_sender.MouseClick -= Play;
		click_sender.MouseClick += Play;
		
		for(int i = 0; i < _boosters.Length; i++)
		{
			BoosterSelector booster = _boosters[i];
			// Button i reads the item named at index i of _booster_names, so both arrays must keep
			// the same order.
			ItemVO item = AppModel.Instance.items_library[_booster_names[i]];
			
			booster.item_name = item.name;
			booster.already_owned = item.quantity > 0;
			booster.tablet_mode = tablet_mode;
			booster.Init();
			booster.label.text = item.price.ToString();
			booster.GrayBoosterSprites(false);
			if(item.quantity > 0)
			{
				booster.SetQty(item.quantity);
				_selected.Add(item);
			}
			
			click_sender = booster.GetComponent<ClickSender>();
			click_sender.id_int = i;
			click_sender.click_sender_event.id = item.name;
			click_sender.click_sender_event.id_int = i;
			click_sender.MouseClick -= SelectBooster;
			click_sender.MouseClick += SelectBooster;
		}
		
		ShowSlots();
		
		// Tutorial steps exist only for the four listed levels; for any other level tutorial_steps
		// stays null and nothing starts.
		if(tutorial != null && level >= PlayerModel.Instance.player.max_level)
		{
			IEnumerator tutorial_steps = null;
			if(level == 5) tutorial_steps = tutorial.StartTutorial5();
			if(level == 10) tutorial_steps = tutorial.StartTutorial10();
			if(level == 20) tutorial_steps = tutorial.StartTutorial20();
			if(level == 54) tutorial_steps = tutorial.StartTutorial54();
			
			if(tutorial_steps != null)
			{
				_tutorial_mode = true;
				tutorial.preLevelPanel = this;
				NGUITools.SetActive(tutorial.gameObject, true);
				// The steps run as a coroutine on the tutorial's own object, which is why CloseMe
				// stops them there.
				tutorial.StartCoroutine(tutorial_steps);
			}
		}
	}
	
	// cse.id is the booster's item name, cse.id_int its button (0 = booster_1).
	public void SelectBooster(ClickSenderEvent cse)
	{
		// Clicks are ignored while a purchase is waiting for its reply.
		if(_buying != null) return;
		
		ItemVO item = AppModel.Instance.items_library[cse.id];
		BoosterSelector booster = _boosters[cse.id_int];
		
		PlaySound("button-click");
		
		if(_selected.Contains(item))
		{
			// In tutorial mode a chosen booster cannot be left out.
			if(_tutorial_mode) return;
			
			_selected.Remove(item);
			booster.GrayMe(false);
		}
		else if(_tutorial_mode || item.quantity > 0)
		{
			// Not owned, so this is reached only in tutorial mode: the booster is chosen for free.
			if(item.quantity < 1)
			{
				_free.Add(item);
			}
			Choose(item, booster);
		}
		else if(PlayerModel.Instance.player.coins >= item.price)
		{
			// Buy chooses the booster itself once the server answers, so the slots are not
			// refreshed here.
			Buy(item, cse.id_int);
			return;
		}
		else
		{
			// Too few coins: the coin shop opens over this panel, which stays open.
			_pop_ups_controller.ShowAdditionalPanel("coins");
			return;
		}
		
		ShowSlots();
	}
	
	void Choose(ItemVO item, BoosterSelector booster)
	{
		_selected.Add(item);
		booster.GrayMe(true);
		// A free tutorial booster has quantity 0 but is shown as 1.
		booster.SetQty(Mathf.Max(item.quantity, 1));
	}
	
	void ShowSlots()
	{
		if(booster_slots == null) return;
		
		for(int i = 0; i < booster_slots.Length; i++)
		{
			booster_slots[i].tablet_mode = tablet_mode;
			// Slots fill in the order of choosing; with 2 chosen and 5 slots, slots 0 and 1 show
			// boosters and 2 to 4 are hidden.
			if(i < _selected.Count)
			{
				booster_slots[i].ShowBooster(_selected[i].name);
				booster_slots[i].ShowQuantity(Mathf.Max(_selected[i].quantity, 1));
			}
			else
			{
				booster_slots[i].HideBooster();
			}
		}
	}
	
	RemoteManager GetRemoteManager()
	{
		// The headers are added only on the first call, while the address is set on every call;
		// needs a RemoteManager on this object.
		if(_remote_manager == null)
		{
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
		}
		_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		return _remote_manager;
	}
	
	void Buy(ItemVO item, int booster_idx)
	{
		_buying = item;
		_buying_idx = booster_idx;
		_pop_ups_controller.waiting.FadeInNoBack();
		
		Amf3Array items_ids = new Amf3Array();
		Amf3Array items_ids_list = new Amf3Array();
		// The payload is a list holding one map of item name to count, here one unit of the
		// clicked booster.
		items_ids_list.AssociativeArray.Add(item.name, 1);
		items_ids.DenseArray.Add(items_ids_list);
		
		AMFRequest amf_request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, items_ids);
		amf_request.successHandler += OnBuySuccess;
		amf_request.failHandler += OnFail;
		GetRemoteManager().Call(amf_request);
	}
	
	void OnBuySuccess(object data)
	{
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
		PlaySound("buy");
		
		ItemVO item = _buying;
		_buying = null;
		
		// The reply is not read: coins and stock change locally, by the item's price and by one
		// unit.
		PlayerModel.Instance.player.coins -= item.price;
		item.quantity += 1;
		PlayerModel.Instance.Updated();
		
		Choose(item, _boosters[_buying_idx]);
		ShowSlots();
	}
	
	public void Play(ClickSenderEvent cse)
	{
		if(_buying != null) return;
		
		PlaySound("button-click");
		_pop_ups_controller.waiting.FadeInNoBack();
		
		// While unlimited lives last, no life is taken; OnRemoveLifeSuccess gets null and skips
		// updating the lives.
		if(ChronoModel.Instance.unlimited_lifes_time > ChronoModel.Instance.current_time)
		{
			OnRemoveLifeSuccess(null);
			return;
		}
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.REMOVE_LIFE_METHOD, new Amf3Array());
		request.successHandler += OnRemoveLifeSuccess;
		request.failHandler += OnFail;
		GetRemoteManager().Call(request);
	}
	
	void OnRemoveLifeSuccess(object data)
	{
		if(data != null)
		{
			ApplicationInitCommand.SetLives(data);
			PlayerModel.Instance.Updated();
		}
		
		Amf3Array used = new Amf3Array();
		for(int i = 0; i < _selected.Count; i++)
		{
			if(!_free.Contains(_selected[i]))
			{
				// Each paid booster is sent with the quantity left after this use; for example, 3
				// owned sends 2.
				used.AssociativeArray.Add(_selected[i].name, _selected[i].quantity - 1);
			}
		}
		
		// No paid booster was chosen, so the level starts without a second request.
		if(used.AssociativeArray.Count == 0)
		{
			StartLevel(null);
			return;
		}
		
		Amf3Array content = new Amf3Array();
		content.DenseArray.Add(used);
		content.DenseArray.Add(false);
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, content);
		request.successHandler += StartLevel;
		request.failHandler += OnFail;
		GetRemoteManager().Call(request);
	}
	
	void StartLevel(object data)
	{
		// Runs after the server accepted the removal, or directly when nothing was sent, so the
		// local stock matches what was reported.
		for(int i = 0; i < _selected.Count; i++)
		{
			if(!_free.Contains(_selected[i]))
			{
				_selected[i].quantity--;
			}
		}
		
		// A copy, so the level keeps the choice after the next Show clears this panel's list.
		LevelModel.Instance.prelevel_boosters = new List<ItemVO>(_selected);
		PlayerModel.Instance.player.attemptsPerSession++;
		
		Application.LoadLevel("LevelScene");
	}
	
	void OnFail(object data)
	{
		// Clearing _buying lets the buttons work again after a failed purchase, life or removal
		// call.
		_buying = null;
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	void CloseMe(ClickSenderEvent cse)
	{
		PlaySound("button-click");
		
		if(tutorial != null)
		{
			tutorial.StopAllCoroutines();
			NGUITools.SetActive(tutorial.gameObject, false);
		}
		NGUITools.SetActive(gameObject, false);
	}
	
	void PlaySound(string clip_name)
	{
		// Sounds play only when the controller has an AudioSource assigned.
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName(clip_name));
		}
	}
}
