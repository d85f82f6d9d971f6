using UnityEngine;

// Places a dialog's children for the screen: when enabled, their design positions (for a 640 px high screen) are
// multiplied once by AppConfig.dialogsMulty. TaskPanel and GiftSlot turn it on.
public class PanelPositionInit : MonoBehaviour
{
	bool _placed;
	
	void OnEnable()
	{
		if(_placed) return;
		_placed = true;
		
		float multy = AppConfig.Instance.dialogsMulty;
		foreach(Transform child in transform)
		{
			Vector3 pos = child.localPosition;
			child.localPosition = new Vector3(pos.x * multy, pos.y * multy, pos.z);
		}
	}
}
