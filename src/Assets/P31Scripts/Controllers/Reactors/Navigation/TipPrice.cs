/*
 * Price tooltip with title, price and description labels, a background sized to the description,
 * and an optional cash or coin icon.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class TipPrice : MonoBehaviour {
	
	public GameObject title_go;
	public GameObject price_go;
	public GameObject description_go;
	public GameObject bg_go;
	public GameObject cash_icon_go;
	public GameObject coin_icon_go;
	
	private string _title;
	private string _price;
	private string _description;
	
	void Start () {
		DressMe(_title, _price, _description, gameObject.transform.localPosition);
	}
	
	public void DressMe(string title, string price, string description, Vector3 position) {
		
		_title = title;
		_price = price;
		_description = description;
		
		UILabel label = title_go.GetComponent<UILabel>();
		label.text = _title;
		
		label = price_go.GetComponent<UILabel>();
		label.text = _price;
		
		label = description_go.GetComponent<UILabel>();
		label.text = _description;
		
		Vector3 bg_scale = bg_go.transform.localScale;
		// label now refers to the description, so only its height sets the background height, plus
		// 34 units.
		bg_scale.y = label.relativeSize.y*description_go.transform.localScale.y + 34;
		
		bg_go.transform.localScale = bg_scale;
		
		
		// Depth is forced to -35 whatever z the caller passes.
		position.z = -35f;
		gameObject.transform.localPosition = position;
		
	}
	
	/// <summary>
	/// Hides both icons first, then shows at most one; any value other than "cash" or "coin" leaves
	/// both hidden.
	/// </summary>
	public void ShowIcon(string icon_type = "none") {
		
		NGUITools.SetActive(cash_icon_go,false);
		NGUITools.SetActive(coin_icon_go,false);
		
		if(icon_type == "cash") {
			NGUITools.SetActive(cash_icon_go,true);
		} else if(icon_type == "coin"){
			NGUITools.SetActive(coin_icon_go,true);
		}
		
	}
	
}
