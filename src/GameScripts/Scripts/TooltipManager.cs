using UnityEngine;

// LevelScene: the tip shown while a helper button is held (undo, deck joker): its name, price with a cash or coin icon,
// and what it does. It is added beside the held button and closes by itself after a few seconds.
public class TooltipManager : MonoBehaviour
{
	public UILabel title_label;
	public UILabel price_label;
	public UILabel description_label;
	public GameObject cash_icon_go;
	public GameObject coin_icon_go;

	private const float SHOW_TIME = 3f;

	public void Init(Transform target, string title, string icon_type, string price, string description, float offset_x, float offset_y)
	{
		title_label.text = title;
		price_label.text = price;
		description_label.text = description;

		NGUITools.SetActive(cash_icon_go, icon_type == "cash");
		NGUITools.SetActive(coin_icon_go, icon_type == "coin");

		Vector3 position = target.localPosition + new Vector3(offset_x, offset_y, 0f) * AppConfig.Instance.dialogsMulty;
		position.z = -35f;
		transform.localPosition = position;

		Invoke("Close", SHOW_TIME);
	}

	private void Close()
	{
		Destroy(gameObject);
	}
}
