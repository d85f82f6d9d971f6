/*
 * Opens the fixed privacy policy page on click and can hide its own object; Start does nothing.
 */
using UnityEngine;

public class PrivacyButtonManager : MonoBehaviour {
	public UILabel label;
	
	// Use this for initialization
	void Start () {
	}
	
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	private void OnClick() {
		Application.OpenURL ("https://game-cdn.example/privacy/privacy.html");
	}
	
}
