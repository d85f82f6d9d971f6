/*
 * At start, labels the button for login or logout by user type, and two frames later caches the
 * waiting indicator from the pop-ups panel. A click sends guests to the Facebook login panel and
 * closes settings; otherwise it shows the waiting indicator and logs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogoutButtonManager : MonoBehaviour {
	public UILabel label;
	public GameObject go_settingsPanel;
	
	private WaitingManager wManager;
	
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(InitDelay());
		
		if(AppModel.Instance.user_type == "guest") {
			label.text = "Facebook Login";
		} else {
			label.text = "Facebook Logout";
		}
	}
	
	//Time delay cose "GameObject.Find("Pop ups panel")" doesn't work on this stage
	private IEnumerator InitDelay() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		wManager = GameObject.Find("Pop ups panel").GetComponent<PopUpsController>().waiting;
	}
	
	private void OnClick() {
		Debug.Log ("LogoutButtonManager:: user_type=" + AppModel.Instance.user_type);
		if(AppModel.Instance.user_type == "guest") {
			PopUpsController pop_up_controller = GameObject.Find("Pop ups panel").GetComponent<PopUpsController>();
			pop_up_controller.ShowPanel("facebook_login");
			NGUITools.SetActive(go_settingsPanel,false);
		} else {
			// Needs wManager, which is set only after InitDelay finishes.
			wManager.FadeIn();
			FacebookController.Instance.FbLogout();
		}
	}
	
}
