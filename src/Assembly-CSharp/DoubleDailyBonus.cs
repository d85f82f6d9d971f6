/*
 * Switches the double-daily-bonus view between its purchased and not-purchased looks. Each method
 * toggles the same seven objects to opposite visibility and fills the labels with localized text.
 * owned records which of the two was last applied.
 */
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
		UILabel label = label_txt_2_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("text_permanentBonus");
		label = label_txt_3_go.GetComponent<UILabel>();
		// Concatenating with an empty string turns the numeric bonus into the label text.
		label.text = string.Empty + AppConfig.Instance.POWERUP_BONUS;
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
		// Only label 1 is visible in this state, and it gets the offer text while the buy button
		// gets its caption.
		UILabel label = label_txt_1_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("text_doubleBonus");
		ClickSender buyButton = buy_btn_go.GetComponent<ClickSender>();
		buyButton.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), string.Empty);
	}
}
