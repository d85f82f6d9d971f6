using UnityEngine;

public class ToggleVisual : MonoBehaviour
{
	public UISprite background;
	
	public void TurnOn(bool b)
	{
		if (b) {
			background.spriteName = "top_button_bg";
		}
		else {
			background.spriteName = "top_button_bg_disabled";
		}
	}
}
