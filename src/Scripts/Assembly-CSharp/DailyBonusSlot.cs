/*
 * Visual state for one daily-bonus slot. After the first frame it scales the number label by
 * dialogsMulty. GrayMe switches between a dimmed look (half alpha, plain sprites, gray coin) and a
 * full-alpha cyan look. GrayMe needs a UIPanel on the same object.
 */
using System.Collections;
using UnityEngine;

public class DailyBonusSlot : MonoBehaviour
{
	public UISprite border;

	public UISprite back;

	public UISprite coin;

	public GameObject label_1_txt_go;

	public GameObject label_2_txt_go;

	public GameObject label_3_txt_go;

	public GameObject bg_go;

	public GameObject coin_go;

	private void Start()
	{
		StartCoroutine(InitNumSize());
	}

	private IEnumerator InitNumSize()
	{
		yield return new WaitForEndOfFrame();
		// The label is 40 units scaled by the dialog multiplier, applied after one frame.
		label_1_txt_go.transform.localScale = new Vector3(40f, 40f, 1f) * AppConfig.Instance.dialogsMulty;
	}

	public void GrayMe(bool gray)
	{
		UIPanel panel = base.gameObject.GetComponent<UIPanel>();
		if (gray)
		{
			panel.alpha = 0.5f;
			border.spriteName = "pre_level_img_bg";
			back.spriteName = "gift_slot_bg";
			coin.color = Color.gray;
		}
		else
		{
			panel.alpha = 1f;
			border.spriteName = "pre_level_img_bg_cyan";
			back.spriteName = "gift_slot_bg_cyan";
			coin.color = Color.white;
		}
	}
}
