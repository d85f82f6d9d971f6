/*
 * Shows an in-game booster icon, picks its sprite from the item name, plays a zoom-and-sparkle
 * animation on request, and shows a price tip while the icon is held. Setting ItemName runs
 * UpdateIcon once, which records the full pixel-perfect scale for the zoom and a resting scale
 * 0.65 times that size. ShowAction tweens the icon up and larger. iTween then calls ZoomFinished,
 * and ContinueAnimation flickers the highlight for about a second before tweening the icon back.
 * Start subscribes to a ClickSender's MouseHold, so that component must be on the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnDemandBooster : MonoBehaviour
{
	public GameObject tip_pf;
	
	public GameObject quantity_field_go;
	
	public UISprite icon;
	public UISprite particles;
	public UISprite highlight;
	
	public QuantityField Quantity_field {
		get {
			// Looks up the QuantityField on every read and stores it in _quantity_field.
			_quantity_field = quantity_field_go.GetComponent<QuantityField>();
			return _quantity_field;
		}
	}
	
	private string _item_name;
	public string ItemName {
		set {
			_item_name = value;

			// A locked booster is hidden, but its locked sprite is still set below.
			if(value == "booster_locked" ) {
				NGUITools.SetActive(gameObject, false);
			}

			UpdateIcon();
		}
	}
	
	private QuantityField _quantity_field;
	
	private GameObject _tip_go;

	private Vector3 maxSize;
	private Vector3 normalSize;
	
	private void Start()
	{
		
		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.MouseHold += OnMouseHold;
	}
	
	public void ShowAction()
	{
		Hashtable args = new Hashtable();
		
		// Tweens to maxSize, the scale before the 0.65 reduction, so the icon grows by about 1.54
		// times.
		args.Add("scale", maxSize);
		args.Add("time", 0.5f);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInOutCirc);
		// iTween calls ZoomFinished by name on this object when the scale tween ends, and that
		// call starts the second half of the animation.
		args.Add("oncomplete", "ZoomFinished");
		args.Add("oncompletetarget", this.gameObject);
		iTween.ScaleTo(icon.gameObject, args);
		
		args = new Hashtable();
		args.Add("position", new Vector3(0,20,0) * AppConfig.Instance.dialogsMulty);
		args.Add("time", 0.5f);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInOutCirc);
		iTween.MoveTo(icon.gameObject, args);
	}
	
	private void ZoomFinished()
	{
		StartCoroutine(ContinueAnimation());
	}
	
	private IEnumerator ContinueAnimation()
	{
		particles.transform.localPosition = icon.transform.localPosition;
		particles.enabled = true;
		
		highlight.transform.localPosition = icon.transform.localPosition;
		highlight.transform.localScale = icon.transform.localScale * 1.15f;
		highlight.enabled = true;
		
		// Ten steps of 0.1 s give about one second of random highlight alpha between 0.6 and 1.
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(0.1f);
			highlight.alpha = UnityEngine.Random.Range(0.6f,1f);
		}
		
		particles.enabled = false;
		highlight.enabled = false;
		
		Hashtable args = new Hashtable();
		
		args.Add("scale", normalSize);
		args.Add("time", 0.5f);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInOutCirc);
		
		iTween.ScaleTo(icon.gameObject, args);
		
		args = new Hashtable();
		args.Add("position", new Vector3(0,0,0));
		args.Add("time", 0.5f);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInOutCirc);
		iTween.MoveTo(icon.gameObject, args);
		
		yield break;
	}
	
	void OnMouseHold(ClickSenderEvent cse)
	{
		// The first hold event creates the tip. A later event with action "up" removes it, and any
		// other event while the tip exists is ignored.
		if (_tip_go == null)
		{
			_tip_go = NGUITools.AddChild(gameObject, tip_pf);
			
			TipPrice tp = _tip_go.GetComponent<TipPrice>();
			
			// The name set through ItemName must be a key in items_library.
			ItemVO item = AppModel.Instance.items_library[_item_name];
			
			string message = TextUtil.Instance.GetText("booster_" + item.name, new string[0]);
			string price = ""+item.price;
			string info = TextUtil.Instance.GetText("info_" + item.name, new string[0]);
			
			tp.DressMe(message, price, info, new Vector3(0,60,0));
			tp.ShowIcon("cash");
			
		}
		else if (cse.action == "up") {
			
			HideTip();
		}
	}
	
	private void HideTip()
	{
		Destroy(_tip_go);
		_tip_go = null;
	}
	
	private bool inited = false;
	
	private void UpdateIcon()
	{
		// Runs only once, so later ItemName changes keep the first icon and sizes.
		if(inited)
		{
			return;
		}
		
		string character = string.Empty;
		
		
		if (_item_name == AppConfig.BOOST_WIZARD)
			character = "wizard";
		if (_item_name == AppConfig.BOOST_GOBLIN)
			character = "goblin";
		if (_item_name == AppConfig.BOOST_DWARF)
			character = "dwarf";
		if (_item_name == AppConfig.BOOST_ELF)
			character = "elf";
		
		if (_item_name == "vertical_explosives")
			character = "viking";
		if (_item_name == "horizontal_explosives")
			character = "dragon";
			
		
		icon.spriteName = "booster_icon_" + character;
		
		// A locked booster uses its item name as the sprite and skips the 0.65 reduction, so
		// maxSize equals normalSize.
		if(_item_name == "booster_locked")
		{
			icon.spriteName = _item_name;
		}
		
		
		icon.MakePixelPerfect();

		maxSize = icon.transform.localScale;

		if(_item_name != "booster_locked")
		{
			icon.transform.localScale *= 0.65f;
		}
		normalSize = icon.transform.localScale;

		inited = true;
	}
}
