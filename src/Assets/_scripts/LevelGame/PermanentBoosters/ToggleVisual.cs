/*
 * Switches a button background between its enabled and disabled sprite names.
 */
using UnityEngine;

public class ToggleVisual : MonoBehaviour
{
	public UISprite background;
	
	public void TurnOn(bool on)
	{
		if (on) {
			background.spriteName = "top_button_bg";
		}
		else {
			background.spriteName = "top_button_bg_disabled";
		}
	}
}
