// Stand-in for NGUI's UIDraggablePanel and UIDragPanelContents (outside library): no dragging here; a press released on the
// contents ends a "drag" and tells onDragFinished, as NGUI does (UICenterOnChild recenters then).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;

	public void Press(bool pressed)
	{
		if (!pressed && onDragFinished != null) onDragFinished();
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}
}
