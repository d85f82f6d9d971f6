/*
 * Sets the arrow sprite to its pixel-perfect size, then uses iTween to move it endlessly back and
 * forth by a small local offset scaled by the dialog multiplier.
 */
using UnityEngine;
using System.Collections;

public class TutArrowManager : MonoBehaviour {
	
	public UISprite arrowSprite;
	
	void Start () {
		
		arrowSprite.MakePixelPerfect();
		
		Hashtable settings = new Hashtable();
			
			settings.Add("amount", new Vector3(0,0.1f,0)*AppConfig.Instance.dialogsMulty);
			settings.Add("time", 0.6f);
			settings.Add("islocal", true);
			settings.Add("easetype", iTween.EaseType.easeInOutCirc);
			settings.Add("looptype", iTween.LoopType.pingPong);
			
		iTween.MoveBy(arrowSprite.gameObject, settings);
		
	}
	
}
