using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class Tip : MonoBehaviour {
	
	public GameObject label_go;
	public GameObject bg_go;
	
	private string _label_1;
	
	void Start () {
		DressMe(_label_1, gameObject.transform.localPosition);
	}
	
	public void DressMe(string label_1, Vector3 position) {
		_label_1 = label_1;
		
		UILabel label = label_go.GetComponent<UILabel>();
		label.text = _label_1;
		
		Vector3 bg_scale = bg_go.transform.localScale;
		
		bg_scale.x = label.relativeSize.x*label_go.transform.localScale.x + 20;
		
		bg_go.transform.localScale = bg_scale;
		
		
		gameObject.transform.localPosition = position;
		
	}
	
}
