/*
 * Shows the detail popup for one permanent booster and handles buying it. DressMe is the entry
 * point. It slides the panel in, looks the booster up by name in AppModel's item library, fills in
 * the texts and wires the close and buy buttons. Buy checks the player's cash and sends a purchase
 * request over AMF. OnSuccess charges the price locally, while OnFail shows a connection-problem
 * popup. CloseMe, OnSuccess and OnFail all hide the panel and unhook both button handlers, so the
 * next DressMe subscribes afresh without handlers piling up.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Amf;

public class PermanentBoosterPanel : MonoBehaviour
{
	public GameObject pop_ups_controller;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject buy_btn;
	public GameObject name_txt;
	public GameObject description;
	public GameObject price;
	public UISprite booster_icon;
	
	private PopUpsController _pop_ups_controller;
	private RemoteManager _remote_manager;
	
	private ItemVO _selected_booster;
	
	private IEnumerator ShowIE() 
	{
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0.0f, -30.0f);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0.0f, 0.0f, -30.0f));
		settings.Add("islocal", true);
		settings.Add("time", 0.20f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
	}
	
	
	/// <summary>
	/// The close handler is added on every call. This relies on each exit path removing it again.
	/// </summary>
	public void DressMe(string booster_name)
	{
		StartCoroutine(ShowIE());
		
		_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController>();
		
		_selected_booster = AppModel.Instance.items_library[booster_name];
		
		UILabel label = label_txt.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("label_permanent");
		ClickSender click_sender;
		click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick += CloseMe;
		
		booster_icon.spriteName = "permanent_booster_" + booster_name;
		
		// A quantity above zero means the booster is already owned, so the buy button stays hidden
		// and no Buy handler is attached.
		if(_selected_booster.quantity > 0)
		{
			NGUITools.SetActive(buy_btn, false);
		}
		else
		{
			NGUITools.SetActive(buy_btn, true);
			click_sender = buy_btn.GetComponent<ClickSender>();
			click_sender.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), "");	
			click_sender.MouseClick += Buy;
		}
		
		UILabel label_name = name_txt.GetComponent<UILabel>();
		label_name.text = TextUtil.Instance.GetText("powerup_" + booster_name);
		
		UILabel label_desc = description.GetComponent<UILabel>();
		label_desc.text = TextUtil.Instance.GetText("info_" + booster_name);
		
		UILabel label_price = price.GetComponent<UILabel>();
		// Concatenating with an empty string turns the numeric price into label text.
		label_price.text = "" + _selected_booster.price;
	}
	
	private void CloseMe(ClickSenderEvent cse)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		NGUITools.SetActive(gameObject, false);
		
		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick -= CloseMe;
		
		ClickSender buy_click_sender = buy_btn.GetComponent<ClickSender>();
		buy_click_sender.MouseClick -= Buy;
	}
	
	
	private void Buy(ClickSenderEvent cse)
	{
		if(PlayerModel.Instance.player.cash >= _selected_booster.price)
		{
			ShowWaiting();
			
			// The RemoteManager is fetched and given its headers and gateway URL only on the first
			// purchase; later purchases reuse it.
			if(this._remote_manager == null)
			{
				_remote_manager = gameObject.GetComponent<RemoteManager>();
				this._remote_manager.AddHeader("Content-Type", "application/x-amf");
                this._remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
				_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			}
			
			Amf3Array items_ids = new Amf3Array();
			Amf3Array items_ids_list = new Amf3Array();
			// The requested quantity is forced to 1 on the shared item record. The payload is a
			// dense array holding one associative array, for example {name: 1}.
			_selected_booster.quantity = 1;
			items_ids_list.AssociativeArray.Add(_selected_booster.name, _selected_booster.quantity);
			items_ids.DenseArray.Add(items_ids_list);
     		
			AMFRequest amf_request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, items_ids);
			amf_request.successHandler += OnSuccess;
			amf_request.failHandler += OnFail;
			_remote_manager.Call(amf_request);
		}
		else
		{
			// Not enough cash: nothing is sent, and the "cash" panel opens instead.
			_pop_ups_controller.ShowAdditionalPanel("cash");
			
			if(_pop_ups_controller.Audio_Source)
			{
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
			}
		}
	}
	
	private void OnSuccess(object data)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		
		object content = null;
		if(data != null) content = ((AMFResponse)data).body.Content;
		
		// The price is deducted on the client after the server reports success, then the player
		// and app models are notified.
		PlayerModel.Instance.player.cash -= _selected_booster.price;
		PlayerModel.Instance.Updated();
		_pop_ups_controller.waiting.FadeOutNoBack(0.04f);
		AppModel.Instance.Updated(null);
		
		AppModel.Instance.SendStats_post_helper_perm(_selected_booster.name);
		
		NGUITools.SetActive(gameObject, false);

		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick -= CloseMe;
		
		ClickSender buy_click_sender = buy_btn.GetComponent<ClickSender>();
		buy_click_sender.MouseClick -= Buy;
	}
	
	private void OnFail(object data)
	{
		// On failure the panel closes without charging, and the connection-problem popup is shown
		// through AppConfig's popups controller.
		NGUITools.SetActive(gameObject, false);

		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick -= CloseMe;
		
		ClickSender buy_click_sender = buy_btn.GetComponent<ClickSender>();
		buy_click_sender.MouseClick -= Buy;
		
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	void ShowWaiting()
	{
		_pop_ups_controller.waiting.FadeInNoBack();
	}
}
