/*
 * Shows a task outcome: both signs start hidden, then Succes or Fail sets the description and
 * animates the matching sign in. A second coroutine caps the text scale one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskResult : MonoBehaviour {
	
	public UISprite succesSign;
	public UISprite failSign;
	
	public UILabel description;
	
	void Start () {
		
		succesSign.enabled = false;
		failSign.enabled = false;
		
	}
	
	private IEnumerator ReinitTextSize() {
		yield return new WaitForEndOfFrame();
		
		description.text += " ";
		description.MakePixelPerfect();
		
		Vector3 scale = description.transform.localScale;
		// Caps the label at 15 units times the dialog multiplier; with a multiplier of 2, a y
		// scale of 40 becomes 30 on x and y.
		if(scale.y > 15*AppConfig.Instance.dialogsMulty) {
			description.transform.localScale = new Vector3(15,15,1)*AppConfig.Instance.dialogsMulty;
		}
		
	}
	
	public void Succes(string label) {
		description.text = label;
		description.MakePixelPerfect();
		StartCoroutine( ShowSign(succesSign) );
		
		StartCoroutine( ReinitTextSize() );
	}
	
	public void Fail(string label) {
		description.text = label;
		description.MakePixelPerfect();
		StartCoroutine( ShowSign(failSign) );
		
		StartCoroutine( ReinitTextSize() );
	}
	
	private IEnumerator ShowSign(UISprite sprite) {
		sprite.enabled = false;
		
		yield return new WaitForSeconds(0.3f);
		
		// Starts from a tiny scale so the elastic ease grows the sign to 30 times the multiplier.
		sprite.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
		sprite.enabled = true;
		
		Hashtable settings = new Hashtable();
		
			settings.Add("scale", new Vector3(30,30,0)*AppConfig.Instance.dialogsMulty);
			settings.Add("time", 0.5f);
			settings.Add("easetype", iTween.EaseType.easeInOutElastic);
			
			// iTween calls ResetSign on this object when scaling ends, restoring pixel-perfect
			// size on any enabled sign; the 0.6 second wait below does the same for this sprite.
			settings.Add("oncomplete", "ResetSign");
			settings.Add("oncompletetarget", gameObject);
		
		iTween.ScaleTo(sprite.gameObject, settings);
		
		yield return new WaitForSeconds(0.6f);
		sprite.MakePixelPerfect();
		
	}
	
	private void ResetSign() {
		if(succesSign.enabled)
			succesSign.MakePixelPerfect();
		if(failSign.enabled)
			failSign.MakePixelPerfect();
	}
	
}
