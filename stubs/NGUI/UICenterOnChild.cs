// Stand-in for NGUI's UICenterOnChild (outside library): when enabled and whenever a drag of its panel ends, springs the panel so
// that the child nearest the panel's centre is centred, and remembers that child.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		Recenter();
	}

	void OnDragFinished()
	{
		if (enabled) Recenter();
	}

	public void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null) return;
		drag.onDragFinished = OnDragFinished;
		UIPanel panel = drag.GetComponent<UIPanel>();
		Transform pt = drag.transform;
		Vector3 center = panel != null ? new Vector3(panel.clipRange.x, panel.clipRange.y, 0f) : Vector3.zero;
		float min = float.MaxValue;
		Transform closest = null;
		Vector3 offset = Vector3.zero;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 p = pt.InverseTransformPoint(t.position) - center;
			p.z = 0f;
			if (p.magnitude < min)
			{
				min = p.magnitude;
				closest = t;
				offset = p;
			}
		}
		if (closest == null) return;
		mCenteredObject = closest.gameObject;
		SpringPanel.Begin(drag.gameObject, pt.localPosition - offset, 8f).onFinished = onFinished;
	}
}
