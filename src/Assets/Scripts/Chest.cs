/*
 * Shows a treasure chest that is hidden while locked and uses an opened or closed sprite. When
 * unlocked, it shows a label with the player's star progress toward the chest's star requirement.
 */
using UnityEngine;

public class Chest : MonoBehaviour {
	
	public UISprite sprite;
	public UILabel label_txt;
	
	public void Lock()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	public void Unlock()
	{
		NGUITools.SetActive(gameObject, true);
		// The label offset is scaled by the dialog multiplier on each Unlock call, so repeated
		// calls compound it.
		label_txt.transform.localPosition = label_txt.transform.localPosition * AppConfig.Instance.dialogsMulty;
		sprite.MakePixelPerfect();
	}
	
	public void Open()
	{
		sprite.spriteName = "chest_opened";
		sprite.MakePixelPerfect();
	}
	
	public void Close()
	{
		sprite.spriteName = "chest_closed";
		sprite.MakePixelPerfect();
	}
	
	public void Description(int treasure_stars)
	{
		// With 7 stars against a requirement of 10 the label reads "7/10", and with 12 stars it is
		// capped at "10/10".
		if (PlayerModel.Instance.player.overall_stars < treasure_stars) 
		{
			label_txt.text = string.Empty + PlayerModel.Instance.player.overall_stars + "/"
				+ treasure_stars;
		} else {
			label_txt.text = string.Empty + treasure_stars + "/" + treasure_stars;
		}
		label_txt.MakePixelPerfect();
	}
}
