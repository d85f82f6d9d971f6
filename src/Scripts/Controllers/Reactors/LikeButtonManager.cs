/*
 * Shows a localized like label, opens the Facebook page for the configured page id on click, and
 * can hide its own object.
 */
using UnityEngine;

public class LikeButtonManager : MonoBehaviour {
	public UILabel label;
	
	// Use this for initialization
	void Start () {
		label.text = TextUtil.Instance.GetText("Promo.LikeUs");
	}
	
	public void DisableButton() {
		NGUITools.SetActive(gameObject, false);
	}
	
	private void OnClick() {
		string id = AppConfig.Instance.FACEBOOK_PAGE_ID;
		Application.OpenURL ("https://www.facebook.com/"+id);
	}
}
