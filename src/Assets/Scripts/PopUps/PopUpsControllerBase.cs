using UnityEngine;

public class PopUpsControllerBase : MonoBehaviour
{
	public AudioSource Audio_Source;
	public WaitingManager waiting;

	// The scene's pop-up controller is the one that the error paths use to show "connection_problem".
	protected virtual void Awake()
	{
		AppConfig.Instance.popupsController = this;
	}

	// The panels are inactive children of the controller: the named one is activated and sent "Show".
	public GameObject ShowPanel(string panel_name)
	{
		Transform panel = transform.Find(panel_name);
		if (panel == null)
		{
			Debug.LogError("[PopUpsController] no panel named " + panel_name);
			return null;
		}
		NGUITools.SetActive(panel.gameObject, true);
		panel.gameObject.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		return panel.gameObject;
	}

	// The panel named by panel_id; an id is handed to the panel's DressMe (the permanent booster panel's item), the event to
	// its SetEvent (the result that "friendpassed" reads).
	public void ShowPanel(ClickSenderEvent cse)
	{
		GameObject panel = ShowPanel(cse.panel_id);
		if (panel == null)
		{
			return;
		}
		if (cse.id != null)
		{
			panel.SendMessage("DressMe", cse.id, SendMessageOptions.DontRequireReceiver);
		}
		panel.SendMessage("SetEvent", cse, SendMessageOptions.DontRequireReceiver);
	}
}
