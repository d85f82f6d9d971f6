/*
 * Shows a localized contact label and, on click, opens the Android email composer to the
 * configured support address with a subject naming the device.
 */
using UnityEngine;
using System.Linq;
using Prime31;

public class ContactUsButtonManager : MonoBehaviour {
	public UILabel label;
	
	// Use this for initialization
	void Start () {
		label.text = TextUtil.Instance.GetText("Promo.ContactUs");
	}
	
	private void OnClick() {
		string subject = "Mobile App feedback from ";
		// The user name and id go into the subject only when a user id exists.
		if (!string.IsNullOrEmpty(PlayerModel.Instance.player.user_id))
			subject += PlayerModel.Instance.player.username + " ("+PlayerModel.Instance.player.user_id+") ";
		subject += "["+SystemInfo.operatingSystem + ", " + SystemInfo.deviceModel + "]";
		EtceteraAndroid.showEmailComposer(AppConfig.Instance.SUPPORT_EMAIL, subject, string.Empty, false);
	}
}
