/*
 * On non-Kindle builds, sells lives through Google in-app billing. Four slots map to product ids
 * PRODUCT_ID followed by 11 to 14, and each shows its info text and store price. Show resets the
 * selection and slides the panel in, then Init fills the slots, disables those that cannot be
 * bought and pre-checks a default slot. Buy starts a purchase for the selected slot. A store
 * success sends the receipt to a REST verify endpoint, and only after verification is the product
 * consumed, the map's lives refreshed and the popup closed. Store and verification handlers are
 * removed on both their success and failure paths.
 */
using UnityEngine;
using System.Collections;

public class BuyLife : MonoBehaviour 
{
	public GameObject pop_ups_controller;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject buy_btn;	
	public GameObject slot_1_btn;
	public GameObject slot_2_btn;
	public GameObject slot_3_btn;
	public GameObject slot_4_btn;
	
	private PopUpsControllerBase _pop_ups_controller;
	private UILabel _label_txt;
	private GameObject[] _slots;	
	private string[] _infos;
	private string[] _prices;
	/// <summary>
	/// Slot index as a string, "0" to "3", or empty when Init finds no enabled slot; Buy parses it
	/// with int.Parse.
	/// </summary>
	private string _selected_slot_id = "0";
	private string _sku;
	private RemoteManagerSimple _remote_manager_simple;
	/// <summary>
	/// Slot i maps to product number 11 + i, e.g. slot 2 becomes PRODUCT_ID followed by "13".
	/// </summary>
	private int _product_start_index = 11;
	
	
	void Start()
	{
		_label_txt 		= label_txt.GetComponent<UILabel>();
		
		ClickSender cs	= close_btn.GetComponent<ClickSender>();		
		cs.MouseClick 	+= CloseMe;	

		cs				= buy_btn.GetComponent<ClickSender>();		
		cs.MouseClick 	+= Buy;
		
		_label_txt.text = TextUtil.Instance.GetText("label_addLives");
		cs.SetLabel(TextUtil.Instance.GetText("btn_buyNow"));
		 
	}
	
	private void Show()
	{
		// Each opening starts from the first slot and clears isBuyer; Init may then move the
		// selection.
		_selected_slot_id = "0";
		
		if(_pop_ups_controller == null)
		{
			_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		}
		StartCoroutine(ShowIE());
		isBuyer = false;
		
	}
	
	private IEnumerator ShowIE()
	{		
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0,-20);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable(); 
		settings.Add("position",new Vector3(0,0,-20));
		settings.Add("islocal",true); 
		settings.Add("time",0.3f); 
		settings.Add("easetype",iTween.EaseType.linear); 
		iTween.MoveTo(gameObject, settings);		
		
		// Called right after the tween starts; MoveTo does not wait, so the slots fill while the
		// panel slides.
		Init();
	}
	
	private void Init()
	{
		ParseSlotData();
		
		_slots = new GameObject[]{slot_1_btn, slot_2_btn, slot_3_btn, slot_4_btn};
		string price = string.Empty;
		
		// Order matches the slots: week, day, extra slot, refill.
		string[] lives_info = new string[4];
		lives_info[0]	= TextUtil.Instance.GetText("info_livesForWeek");
		lives_info[1]	= TextUtil.Instance.GetText("info_livesForDay");
		lives_info[2]	= TextUtil.Instance.GetText("info_additionalSlot");
		lives_info[3]	= TextUtil.Instance.GetText("info_refill");		
		
		for (int i = 0; i < _slots.Length; i++)
		{
			int tmp_id = _product_start_index + i;
			string sku = AppConfig.Instance.PRODUCT_ID + tmp_id;						
			price = string.Empty;
			
			if(!AppModel.isKindle)
			{
				// Linear search over the store's sku info; the price stays empty on Kindle or when
				// no sku matches.
				for (int j = 0; j < AppModel.Instance.google_sku_info.Count; j++)
				{
					if(AppModel.Instance.google_sku_info[j].productId == sku)
					{
						price = AppModel.Instance.google_sku_info[j].price;	
					}
				}
			}
			
			BuyLifeSlot slot = _slots[i].GetComponent<BuyLifeSlot>();
			slot.DressMe(lives_info[i], price);
			
			// The extra-slot product (index 2) is disabled once the player has 8 or more life
			// slots, and the default moves to the refill slot "3".
			if(i == 2 && PlayerModel.Instance.player.life_slots >= 8)
			{
				slot.Disable();
				_selected_slot_id = "3";
			}
			
			// Refill is disabled when lives already fill every slot. The selection then falls back
			// to the highest enabled slot among 2, 1 and 0, or to empty if none is enabled; e.g.
			// with slots 2 and 3 disabled it becomes "1".
			if(i == 3 && PlayerModel.Instance.player.life_slots == PlayerModel.Instance.player.lives)
			{
				slot.Disable();

				bool check_2 = _slots[2].GetComponent<BuyLifeSlot>().isEnabled;
				bool check_1 = _slots[1].GetComponent<BuyLifeSlot>().isEnabled;
				bool check_0 = _slots[0].GetComponent<BuyLifeSlot>().isEnabled;

				if(check_2)
				{
					_selected_slot_id = "2";
				}
				else if(check_1)
				{
					_selected_slot_id = "1";
				}
				else if(check_0)
				{
					_selected_slot_id = "0";
				}
				else
				{
					_selected_slot_id = string.Empty;
				}
			}
			
			ClickSender slot_click_sender		= _slots[i].GetComponent<ClickSender>();
			slot_click_sender.click_sender_event	= new ClickSenderEvent();
			// The click id carries the slot index; removing before adding keeps repeated Init
			// calls from stacking SlotSelected.
			slot_click_sender.click_sender_event.id = string.Empty + i;
			slot_click_sender.MouseClick 		-= SlotSelected;
			slot_click_sender.MouseClick 		+= SlotSelected;
		}		
		
		// Skipped when no slot is buyable, since int.Parse would throw on the empty string.
		if(_selected_slot_id != string.Empty)
		{
			UICheckbox checkbox		= _slots[int.Parse(_selected_slot_id)].GetComponent<UICheckbox>();
			checkbox.isChecked		= true;
		}

	}
	
	/// <summary>
	/// Set as soon as Buy is pressed, not on success; CloseMe reads it to decide whether to
	/// redirect.
	/// </summary>
	private bool isBuyer; 
	private void Buy(ClickSenderEvent cse)
	{
		isBuyer = true;
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		_pop_ups_controller.waiting.FadeInNoBack();
		
		// E.g. selection "2" gives 13, so the sku is PRODUCT_ID followed by "13".
		int tmp_id	= int.Parse(_selected_slot_id) + _product_start_index;
		string id	= tmp_id.ToString();
		_sku		= AppConfig.Instance.PRODUCT_ID + id;	
		
		if(!AppModel.isKindle)
		{
			Prime31.GoogleIABManager.purchaseSucceededEvent 	+= OnPurchaseSucceeded;			
			Prime31.GoogleIABManager.purchaseFailedEvent		+= OnPurchaseFailed;
			Prime31.GoogleIAB.purchaseProduct(_sku);
		}
	}	
	
	private void OnPurchaseSucceeded(Prime31.GooglePurchase google_purchase)
	{		
		Prime31.GoogleIABManager.purchaseSucceededEvent 		-= OnPurchaseSucceeded;			
		Prime31.GoogleIABManager.purchaseFailedEvent			-= OnPurchaseFailed;
		
		WWWForm form = new WWWForm();
		string url;
		string hash;
		
		// The part of productId after the last dot is mapped to the server's package id.
		int in_app_index		= google_purchase.productId.LastIndexOf(".");
		string test_package_id	= google_purchase.productId.Substring(in_app_index+1);
		string label_id			= AppModel.Instance.ProductStoreIdToServerId(test_package_id);	
		
		// Guests are verified by device id, with the hash taken over the device id plus the API
		// secret. Other users are verified by user id and access token, hashed together with the
		// same secret. Both send the order id, package id, original JSON and signature.
		if(AppModel.Instance.user_type == "guest")
		{
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidMobilePayments/format/xml";
	        hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);			
			form.AddField("device_id", PlayerModel.Instance.device_id);
	        form.AddField("hash", hash);
	        form.AddField("order_id", google_purchase.orderId);
	        form.AddField("package_id", label_id);
	        form.AddField("json_sig", google_purchase.originalJson);
	        form.AddField("signature", google_purchase.signature);
		}
		else
		{
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidPayments/format/xml";
	        hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);			
			form.AddField("token", FacebookController.Instance.GetAccessToken());
			form.AddField("uid", PlayerModel.Instance.player.user_id);
	        form.AddField("hash", hash);
	        form.AddField("order_id", google_purchase.orderId);
	        form.AddField("package_id", label_id);
	        form.AddField("json_sig", google_purchase.originalJson);
	        form.AddField("signature", google_purchase.signature);
		}
		
		if(_remote_manager_simple == null)
		{
			_remote_manager_simple	= gameObject.GetComponent<RemoteManagerSimple>() as RemoteManagerSimple;
		}
		
		_remote_manager_simple.form		= form;
		
		_remote_manager_simple.url		= url;
		_remote_manager_simple.SuccesHandler	+= OnVerifyApiCallSuccess;
        _remote_manager_simple.FailHandler		+= OnVerifyApiCallFail;
        _remote_manager_simple.Call();	
	}
	
	private void OnVerifyApiCallSuccess(string data)
	{	
		Debug.Log("BuyLife - OnVerifyApiCallSuccess " + data);
		
		_remote_manager_simple.SuccesHandler	-= OnVerifyApiCallSuccess;
        _remote_manager_simple.FailHandler		-= OnVerifyApiCallFail;
		
		// The product is consumed only after the server verifies it, so the same product can be
		// bought again later.
		Prime31.GoogleIAB.consumeProduct(_sku);
		BuyCallback(true);
		
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}
	
	private void OnVerifyApiCallFail(string data)
	{	
		Debug.Log("BuyLife - OnVerifyApiCallFail " + data);
		
		_remote_manager_simple.SuccesHandler	-= OnVerifyApiCallSuccess;
        _remote_manager_simple.FailHandler		-= OnVerifyApiCallFail;
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}
	
	/// <summary>
	/// A store failure removes both store handlers, shows the connection panel and hides the
	/// waiting overlay.
	/// </summary>
	private void OnPurchaseFailed(string error, int responce)
	{
		Prime31.GoogleIABManager.purchaseSucceededEvent 		-= OnPurchaseSucceeded;			
		Prime31.GoogleIABManager.purchaseFailedEvent			-= OnPurchaseFailed;
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}

	
	private void OnPurchaseFailedIOS(string error)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}
	
	private void OnPurchaseCancelled(string error)
	{
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0);
	}

	
	private void BuyCallback(bool res)
	{
		// Refreshes lives from the server through the map's Intro, if "Map panel" exists, then
		// closes the popup.
		if(res)
		{			
			GameObject go = GameObject.Find("Map panel");	
			if(go != null)
			{	
				Intro intro = go.GetComponent<Intro>() as Intro;
				intro.UpdateLivesFromServer();
			}
			CloseMe();
		}
	}
	
	private void SlotSelected(ClickSenderEvent cse)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
		}
		// Stores the index the slot's click event was given in Init.
		_selected_slot_id = cse.id;
	}
	
	private void CloseMe(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}

		Intro intro = FindObjectOfType(typeof(Intro)) as Intro;
		
		if(intro != null){
			// On the map, closing without having pressed Buy while at zero lives sends the player
			// to the "PromoNoLives" scene.
			if( !isBuyer && PlayerModel.Instance.player.lives < 1)
			{
				Application.LoadLevel("PromoNoLives");
			}
		}
		
		NGUITools.SetActive(gameObject, false);
		
	}
	
	/// <summary>
	/// For each slot i, stores the currency of the package whose id is 11 + i. If several packages
	/// match, the last one wins; if none matches, the entry stays null.
	/// </summary>
	private void ParseSlotData()
	{
		_infos = new string[4];
		
		for (int i = 0; i < _infos.Length; i++)
		{
			for (int j = 0; j < AppModel.Instance.packages.Count; j++)
			{
				int tmp_id = _product_start_index + i;
				if(AppModel.Instance.packages[j].id == tmp_id)
				{	
					_infos[i] = AppModel.Instance.packages[j].currency.ToString();
				}
			}
		}			
	}
}
