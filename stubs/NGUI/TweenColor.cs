// Stand-in for NGUI's TweenColor (outside library): tweens the colour of the object's (or a child's) widget.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			// This only handles widgets, while NGUI also tweens a light's or a material's colour.
			UIWidget widget = Widget();
			return widget != null ? widget.color : Color.white;
		}
		set
		{
			UIWidget widget = Widget();
			if (widget != null) widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.FinishNowIfInstant();
		return comp;
	}
}
