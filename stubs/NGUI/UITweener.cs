// Stand-in for NGUI's UITweener (outside library, 2.x style): after its delay, moves a factor from 0 to 1 over its duration
// (Time.deltaTime), has the subclass apply it, then disables itself and calls onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public OnFinished onFinished;
	bool mStarted;
	float mStartTime;
	float mFactor;

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime) return;
		mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
		if (mFactor < 1f)
		{
			Sample(mFactor, false);
			return;
		}
		mFactor = 1f;
		Sample(1f, true);
		// Disabled first, so that a handler may start this tweener again.
		enabled = false;
		if (onFinished != null) onFinished(this);
	}

	// Back to the start: the "from" value is applied and the delay counts again once enabled.
	public void Reset()
	{
		mStarted = false;
		mFactor = 0f;
		Sample(0f, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The widget that an alpha or colour tween acts on: the object's own, else a child's.
	protected UIWidget Widget()
	{
		UIWidget w = GetComponent<UIWidget>();
		return w != null ? w : GetComponentInChildren<UIWidget>();
	}

	// Adds the tweener to the object or reuses the one there, and starts it from the beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	// A tween of no duration jumps to its end at once (it is still disabled and reports nothing, as in NGUI).
	protected void FinishNowIfInstant()
	{
		if (duration > 0f) return;
		Sample(1f, true);
		enabled = false;
	}
}
