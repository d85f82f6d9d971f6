using UnityEngine;

public class DoubleDailyBonus : MonoBehaviour
{
	public GameObject buy_btn_go;

	public GameObject buy_icon_go;

	public GameObject double_bonus_go;

	public GameObject double_bonus_big_go;

	public GameObject label_txt_1_go;

	public GameObject label_txt_2_go;

	public GameObject label_txt_3_go;

	public bool owned;

	public void Owned()
	{
		owned = true;
		NGUITools.SetActive(buy_btn_go, false);
		NGUITools.SetActive(buy_icon_go, false);
		NGUITools.SetActive(double_bonus_go, false);
		NGUITools.SetActive(double_bonus_big_go, true);
		NGUITools.SetActive(label_txt_1_go, false);
		NGUITools.SetActive(label_txt_2_go, true);
		NGUITools.SetActive(label_txt_3_go, true);
		UILabel component = label_txt_2_go.GetComponent<UILabel>();
		component.text = TextUtil.Instance.GetText("text_permanentBonus");
		component = label_txt_3_go.GetComponent<UILabel>();
		component.text = string.Empty + AppConfig.Instance.POWERUP_BONUS;
	}

	public void NotOwned()
	{
		owned = false;
		NGUITools.SetActive(buy_btn_go, true);
		NGUITools.SetActive(buy_icon_go, true);
		NGUITools.SetActive(double_bonus_go, true);
		NGUITools.SetActive(double_bonus_big_go, false);
		NGUITools.SetActive(label_txt_1_go, true);
		NGUITools.SetActive(label_txt_2_go, false);
		NGUITools.SetActive(label_txt_3_go, false);
		UILabel component = label_txt_1_go.GetComponent<UILabel>();
		component.text = TextUtil.Instance.GetText("text_doubleBonus");
		ClickSender component2 = buy_btn_go.GetComponent<ClickSender>();
		component2.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), string.Empty);
	}
}
