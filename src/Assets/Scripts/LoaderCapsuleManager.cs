using UnityEngine;

public class LoaderCapsuleManager : MonoBehaviour
{
	public UISprite bar;

	private int _current_score = 0;

	// The loading progress, 0 to 100: the bar is filled as far.
	public int currentScore
	{
		get { return _current_score; }
		set
		{
			_current_score = value;
			if (bar != null)
			{
				bar.fillAmount = _current_score / 100f;
			}
		}
	}

	public void Reset()
	{
		currentScore = 0;
	}
}
