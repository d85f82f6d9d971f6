/*
 * On click, slides the target's TweenPosition from the origin 200 units along x over 1.5 seconds,
 * and drops the finish handler once the slide ends.
 */
using UnityEngine;

public class DeckFlip : MonoBehaviour
{
	public GameObject target;
	private TweenPosition tp;

	void Start()
	{
	}

	void Update()
	{
	}

	public virtual void OnFinishedTransitionIn ( UITweener tween ) 
	{
		if(tween != null)
		{
			// Removing the handler after each finished run means the next click starts with no
			// leftover handler on the tween.
			tween.onFinished -= this.OnFinishedTransitionIn;
		}
	}

	void OnClick()
	{
		tp = target.GetComponent<TweenPosition>();
		if(tp != null)
		{
			tp.duration = 1.5f;
			tp.from = new Vector3(0,0,0);
			tp.to = new Vector3(200,0,0);
			tp.onFinished+= this.OnFinishedTransitionIn;
			
			tp.Reset();
			tp.enabled = true;
		}
		else
		{
			this.OnFinishedTransitionIn(null);
		}
	}

	public virtual void OnPress ( bool isPressed )
	{
		if(isPressed)
		{
		}
	}
}
