using UnityEngine;

public class MoreLevelsManager : MonoBehaviour
{
	public UILabel message_label;
	public UILabel date_label;
	// Use this for initialization
	void Start ()
	{
		message_label.text = "More Levels Coming:";
		date_label.text = AppConfig.Instance.LEVEL_BATCHING_RELEASEDATE;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
