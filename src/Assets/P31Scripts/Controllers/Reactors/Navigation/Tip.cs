/*
 * Tooltip whose background stretches in width to fit its text; Start applies any text set earlier
 * at the current position.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class Tip : MonoBehaviour {
	
	public GameObject label_go;
	public GameObject bg_go;
	
	private string _text;
	
	void Start () {
		DressMe(_text, gameObject.transform.localPosition);
	}
	
	public void DressMe(string text, Vector3 position) {
		_text = text;
		
		UILabel label = label_go.GetComponent<UILabel>();
		label.text = _text;
		
		Vector3 bg_scale = bg_go.transform.localScale;
		
		// Background width is the label's scaled width plus 20 units of padding.
		bg_scale.x = label.relativeSize.x*label_go.transform.localScale.x + 20;
		
		bg_go.transform.localScale = bg_scale;
		
		
		gameObject.transform.localPosition = position;
		
	}
	
}
