/*
 * Shows an end-of-level offer for one of two boosters, extra time or extra cards, slides it in,
 * and binds its buttons according to the booster type. DressMe stores the type, resume flag and
 * success flag, but binds handlers only once Start has run; a call made earlier is replayed by
 * Start with the stored values. Buying runs two remote AMF calls in sequence: a purchase request,
 * then, after cash is deducted locally, a remove request for the bought unit, after which the
 * popup closes and reports the type through AppModel.Updated. For the two known types, CloseMe
 * unbinds the same handlers DressMe bound, so both must see the same _type and _resume.
 */
using UnityEngine;
using System.Collections;

public class EndBoosterPopUp : MonoBehaviour 
{
	public GameObject pop_ups_controller_go;
	public GameObject label_txt_go;
	public GameObject close_btn_go;
	public GameObject buy_btn_go;
	public GameObject exit_btn_go;
	public GameObject description_txt_go;
	
	private PopUpsControllerGame _pop_ups_controller;
	/// <summary>
	/// Booster key; it indexes AppModel.Instance.items_library and picks the button layout.
	/// </summary>
	private string _type;
	private bool _resume;
	/// <summary>
	/// Copied into GameEventArgs.game_succes on every exit path.
	/// </summary>
	private bool _succes;
	/// <summary>
	/// Becomes true in Start; until then DressMe only records its arguments.
	/// </summary>
	private bool _available;
	/// <summary>
	/// Set once handlers are bound, so Start does not call DressMe a second time.
	/// </summary>
	private bool _dressed;
	private string _buy_label;
	private RemoteManager _remote_manager;
	
	
	void Awake()
	{		
		// Cleared here so a DressMe call that arrives before Start is only stored, not executed.
		_available	= false;
		_dressed	= false;
	}
	
	void Start()
	{
		_available = true;
		if(!_dressed)
		{
			// Replays a DressMe call that arrived before Start, using the stored arguments, so the
			// handlers are bound now.
			DressMe(_type, _resume, _succes);	
		}
	}
	
	private IEnumerator ShowIE()
	{		
		// Starts the panel half a screen width to the right (scaled by pixelSize) so the tween
		// below slides it into the centre.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0,-10);
		yield return new WaitForEndOfFrame();
		
		float z = -10;
		
		// When more than one popup is active, the target z becomes -20 instead of -10, so this
		// panel is placed apart from the one already showing.
		if(_pop_ups_controller.ActivatedPopUps() > 1)
		{
			z -= 10;
		}
		
		Hashtable settings = new Hashtable(); 
		settings.Add("position",new Vector3(0,0,z));
		settings.Add("islocal",true); 
		settings.Add("time",0.3f); 
		settings.Add("easetype",iTween.EaseType.linear); 
		iTween.MoveTo(gameObject, settings);		
	}
	
	/// <summary>
	/// Stores the arguments and fills the labels, prices and click handlers for the given booster
	/// type; resume only changes the extra-cards exit button.
	/// </summary>
	public void DressMe(string type, bool resume, bool succes = false)
	{
		StartCoroutine(ShowIE());
		
		_type 				= type;
		_resume				= resume;
		_succes				= succes;
		
		_buy_label			= TextUtil.Instance.GetText("btn_buy");	
		
		if(_available)
		{
			_dressed = true;
			_pop_ups_controller	= pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
			
			ItemVO vo			= AppModel.Instance.items_library[type];
			
			ClickSender cs		= close_btn_go.GetComponent<ClickSender>();
			// The close button resumes the level for any type, because it is bound before the type
			// check.
			cs.MouseClick		+= OnResumeClickHandler;
			
			// For extra time, the exit button always ends the level and resume is ignored.
			if(type == AppConfig.END_BOOST_EXTRA_TIME)
			{
				UILabel label_txt	= label_txt_go.GetComponent<UILabel>();
				label_txt.text		= TextUtil.Instance.GetText("label_extra_time");
				
				label_txt			= description_txt_go.GetComponent<UILabel>();
				label_txt.text		= TextUtil.Instance.GetText("info_extra_time_panel", AppConfig.END_EXTRA_TIME_VALUE.ToString());
					
				cs					= buy_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(_buy_label, vo.price.ToString());
				cs.MouseClick		+= OnBuyClickHandler;
				
				cs					= exit_btn_go.GetComponent<ClickSender>();
				cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"));
				cs.MouseClick		+= OnEndClickHandler;
			}
			else if(type == AppConfig.END_BOOST_EXTRA_CARDS)
			{
				UILabel label_txt	= label_txt_go.GetComponent<UILabel>();
				label_txt.text		= TextUtil.Instance.GetText("label_extra_cards");
				
				label_txt			= description_txt_go.GetComponent<UILabel>();
				label_txt.text		= TextUtil.Instance.GetText("info_extra_cards_panel", AppConfig.END_EXTRA_CARDS_VALUE.ToString());
					
				cs					= buy_btn_go.GetComponent<ClickSender>();
				cs.MouseClick		+= OnBuyClickHandler;
				cs.SetLabel(_buy_label, vo.price.ToString());
				
				cs					= exit_btn_go.GetComponent<ClickSender>();
				// For extra cards, the exit button either resumes play or ends the level; CloseMe
				// checks _resume to remove the matching handler.
				if(resume)
				{
					cs.SetLabel(TextUtil.Instance.GetText("btn_resume"));
					cs.MouseClick		+= OnResumeClickHandler;
				}
				else
				{
					cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"));
					cs.MouseClick		+= OnEndClickHandler;
				}
	
			}
		}
	}

	
	/// <summary>
	/// Ends the level without a booster: the event carries an empty type, and only the success flag
	/// is passed on.
	/// </summary>
	private void OnEndClickHandler(ClickSenderEvent cse)
	{
		CloseMe();
		
		GameEventArgs gea		= new GameEventArgs();
		gea.type				= string.Empty;
		gea.game_succes			= _succes;
		
		AppModel.Instance.Updated(gea);
	}
	
	private void OnBuyClickHandler(ClickSenderEvent cse)
	{
		ItemVO vo				= AppModel.Instance.items_library[_type];
		
		// Unaffordable items skip the remote calls and open the cash panel instead.
		if(PlayerModel.Instance.player.cash >= vo.price)
		{	
			_pop_ups_controller.waiting.FadeInNoBack();
			if(_pop_ups_controller.Audio_Source)
			{
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
			}

			// Created lazily with the gateway URL and AMF headers; RemoveInSec shares this
			// instance and the same setup.
			if(_remote_manager == null)
			{
				_remote_manager					= gameObject.GetComponent<RemoteManager>() as RemoteManager;
				_remote_manager.url				= AppConfig.Instance.GATEWAY_URL;
				_remote_manager.AddHeader("Content-Type", "application/x-amf");
				_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			}
			
			// The purchase payload is a dense array of [{name: 1}, true]; RemoveInSec later
			// decrements this same quantity.
			vo.quantity					= 1;
			
			Amf.Amf3Array boosters_to_buy	= new Amf.Amf3Array();		
			Amf.Amf3Array tmpBooster		= new Amf.Amf3Array();
			
			tmpBooster.AssociativeArray.Add(vo.name, vo.quantity);
			boosters_to_buy.DenseArray.Add(tmpBooster);
			boosters_to_buy.DenseArray.Add(true);
			
			AMFRequest buy_booster_service = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, boosters_to_buy);
        	buy_booster_service.successHandler += OnSuccess;
        	buy_booster_service.failHandler += OnFail;
			_remote_manager.Call(buy_booster_service);
		}
		else
		{
			if(_pop_ups_controller.Audio_Source)
			{
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			}
			_pop_ups_controller.ShowAdditionalPanel("cash");
		}
	}
	
	/// <summary>
	/// Runs after the purchase call succeeds. It deducts the price locally, marks the level as
	/// bought-in and sends stats, then schedules the removal call.
	/// </summary>
	private void OnSuccess(object data)
	{
		object response;
		
		if(data != null)
		{
        	response = ((AMFResponse)data).body.Content;
		}
		
		ItemVO vo						= AppModel.Instance.items_library[_type];
		// Local deduction mirrors the server purchase, e.g. cash 100 and price 30 leaves 70.
		PlayerModel.Instance.player.cash 	-= vo.price;
		PlayerModel.Instance.Updated();
		
		LevelModel.Instance.isBuyer = true;
		AppModel.Instance.SendStats_post_buy_bubbles("endLevel", LevelModel.Instance.current_level);
		
		StartCoroutine(RemoveInSec(vo));
	}
	
	/// <summary>
	/// After 0.1 s, sends the remove call for the bought unit. quantity goes from 1 to 0, so the
	/// payload is [{name: 0}, false].
	/// </summary>
	private IEnumerator RemoveInSec(ItemVO item)
	{	
		yield return new WaitForSeconds(0.1f);
		
		if(_remote_manager == null)
		{
			_remote_manager			= gameObject.GetComponent<RemoteManager>() as RemoteManager;
			_remote_manager.url		= AppConfig.Instance.GATEWAY_URL;
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
		}
		
		Amf.Amf3Array content				= new Amf.Amf3Array();
		Amf.Amf3Array boosters_to_purchase	= new Amf.Amf3Array();
		
		item.quantity--;
		boosters_to_purchase.AssociativeArray.Add(item.name, item.quantity);
		content.DenseArray.Add(boosters_to_purchase);
		content.DenseArray.Add(false);
		
		AMFRequest buy_booster_service = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, content);
        buy_booster_service.successHandler += OnRemoveSuccess;
        buy_booster_service.failHandler += OnFail;
		_remote_manager.Call(buy_booster_service);
	}
	
	/// <summary>
	/// Final step of a purchase. It hides the waiting overlay, closes the popup and posts the
	/// booster type, so listeners can apply the booster.
	/// </summary>
	private void OnRemoveSuccess(object data)
	{
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
		CloseMe();
		
		GameEventArgs gea		= new GameEventArgs();
		gea.type				= _type;
		gea.game_succes			= _succes;
		
		AppModel.Instance.Updated(gea);
	}
	
	/// <summary>
	/// Shared by the purchase call and the remove call; either failure opens the connection-problem
	/// panel.
	/// </summary>
	private void OnFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Closes the popup and unpauses the level, with no event posted.
	/// </summary>
	private void OnResumeClickHandler(ClickSenderEvent cse)
	{
		CloseMe();
		LevelModel.Instance.PauseLevel(false);
	}
	
	/// <summary>
	/// Hides the popup, then removes click handlers by the same _type and _resume branches DressMe
	/// used; a removal only matches if these fields still hold the values DressMe set.
	/// </summary>
	private void CloseMe()
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		NGUITools.SetActive(gameObject, false);
		
		ClickSender cs;
		if(_type == AppConfig.END_BOOST_EXTRA_TIME)
		{
			cs						= buy_btn_go.GetComponent<ClickSender>();
			cs.MouseClick			-= OnBuyClickHandler;
				
			cs						= exit_btn_go.GetComponent<ClickSender>();
			cs.MouseClick			-= OnEndClickHandler;
			
			cs						= close_btn_go.GetComponent<ClickSender>();
			cs.MouseClick			-= OnResumeClickHandler;
		}
		else if(_type == AppConfig.END_BOOST_EXTRA_CARDS)
		{
			cs						= buy_btn_go.GetComponent<ClickSender>();
			cs.MouseClick			-= OnBuyClickHandler;	
			
			cs						= exit_btn_go.GetComponent<ClickSender>();
			if(_resume)
			{
				cs.MouseClick			-= OnResumeClickHandler;
			}
			else
			{
				cs.MouseClick			-= OnEndClickHandler;
			}
			
			cs						= close_btn_go.GetComponent<ClickSender>();
			cs.MouseClick			-= OnResumeClickHandler;
		}		
	}
}
