// Stand-in for NGUI's UIWidget (outside library): the state every widget keeps (colour, alpha, depth); nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = Mathf.Clamp01(value); }
	}

	// NGUI snaps the widget to whole pixels once a subclass has set its scale from its content's size (a texture's or a font's);
	// a sprite has no size here (no atlas), so its scale is left as it is.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}
}
