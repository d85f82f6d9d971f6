// Stand-in for NGUI's UICheckbox (outside library): keeps its checked state; a click toggles it.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
