/*
 * Shows and hides the waiting veil by fading its own object's alpha. isActive records whether the
 * veil was last asked to show. A hide deactivates the object only when its fade ends and no show
 * came in between.
 */
using UnityEngine;

public class WaitingManager : MonoBehaviour
{
	public GameObject back;
	public bool isActive = false;

	// The veil (the dark back and the spinner) fades in over the screen.
	public void FadeIn()
	{
		Show(true);
	}

	// Only the spinner: the back stays hidden.
	public void FadeInNoBack()
	{
		Show(false);
	}

	public void FadeOut(float time, float delay = 0f)
	{
		Hide(time, delay);
	}

	public void FadeOutNoBack(float time = 0.04f, float delay = 0f)
	{
		Hide(time, delay);
	}

	private void Show(bool with_back)
	{
		// Read before activation, so a veil that is already up fades from its current alpha
		// instead of flashing back to 0.
		bool was_active = gameObject.activeSelf;
		isActive = true;
		NGUITools.SetActive(gameObject, true);
		if (back != null)
		{
			NGUITools.SetActive(back, with_back);
		}
		TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.2f, 1f);
		if (!was_active)
		{
			tween.from = 0f;
		}
		tween.delay = 0f;
		// Drops the OnFadedOut that an earlier Hide left on the same tween, so that fade cannot
		// deactivate the veil.
		tween.onFinished = null;
	}

	private void Hide(float time, float delay)
	{
		// A veil that is already hiding or hidden is left alone.
		if (!isActive)
		{
			return;
		}
		isActive = false;
		TweenAlpha tween = TweenAlpha.Begin(gameObject, time, 0f);
		tween.delay = delay;
		tween.onFinished = OnFadedOut;
	}

	private void OnFadedOut(UITweener tween)
	{
		// A Show during the fade set isActive again, so the veil stays up.
		if (!isActive)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}
