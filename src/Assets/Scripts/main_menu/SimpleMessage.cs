using UnityEngine;

// The map's plain pop-ups, "simple_message" (over the "More Levels Coming" sign) and a guest's "facebook_login": their own
// scripts are not in the project; the Close button's message hides the panel.
public class SimpleMessage : MonoBehaviour
{
	void OnClickClose()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
