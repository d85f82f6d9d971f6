using UnityEngine;

public class LoaderCapsuleManager : MonoBehaviour
{
	public UISprite bar;

	private int _progress = 0;

	// The loading progress, 0 to 100: the bar is filled as far.
	public int progress
	{
		get { return _progress; }
		set
		{
			_progress = value;
			if (bar != null)
			{
				// Not clamped: 40 gives 0.4, and 150 is passed on as 1.5.
				bar.fillAmount = _progress / 100f;
			}
		}
	}

	public void Reset()
	{
		progress = 0;
	}
}
