using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class TipPrice : MonoBehaviour {
	
	public GameObject label_1_go;
	public GameObject label_2_go;
	public GameObject label_3_go;
	public GameObject bg_go;
	public GameObject cash_icon_go;
	public GameObject coin_icon_go;
	
	private string _label_1;
	private string _label_2;
	private string _label_3;
	
	void Start () {
		DressMe(_label_1, _label_2, _label_3, gameObject.transform.localPosition);
	}
	
	public void DressMe(string label_1, string label_2, string label_3, Vector3 position) {
		
		_label_1 = label_1;
		_label_2 = label_2;
		_label_3 = label_3;
		
		UILabel label = label_1_go.GetComponent<UILabel>();
		label.text = _label_1;
		
		label = label_2_go.GetComponent<UILabel>();
		label.text = _label_2;
		
		label = label_3_go.GetComponent<UILabel>();
		label.text = _label_3;
		
		Vector3 bg_scale = bg_go.transform.localScale;
		bg_scale.y = label.relativeSize.y*label_3_go.transform.localScale.y + 34;
		
		bg_go.transform.localScale = bg_scale;
		
		
		position.z = -35f;
		gameObject.transform.localPosition = position;
		
	}
	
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
