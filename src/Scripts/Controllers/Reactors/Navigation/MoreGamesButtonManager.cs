/*
 * On click, shows the waiting indicator, waits 0.2 seconds, loads the Promo scene and destroys the
 * parent object. The indicator is looked up two frames after start, so a click must come after
 * that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoreGamesButtonManager : MonoBehaviour {
	public UILabel label;
	
	private WaitingManager wManager;
	
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(InitDelay());
		label.text = TextUtil.Instance.GetText("Promo.MoreGames");
	}
	
	//Time delay cose "GameObject.Find("Pop ups panel")" doesn't work on this stage
	private IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		wManager = GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().waiting;
	}
	
	private void OnClick() {
		StartCoroutine(StartPromo());
		
	}

	
	private IEnumerator StartPromo() {
		wManager.FadeIn();
		// The short wait lets the indicator appear before the scene load is requested.
		yield return new WaitForSeconds(0.2f);
		
		Application.LoadLevel("Promo");
		Destroy(transform.parent.gameObject);
	}
	
}
