// Stand-in for NGUI's UISprite (outside library): keeps the sprite's name and fill; there is no atlas, a sprite is its name.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName = "";
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
