/*
 * Forwards NGUI press and release to Press listeners, reusing one event object with is_down set.
 */
using UnityEngine;

public class ScrollSender : MonoBehaviour
{
	public ClickSenderEvent click_sender_event = new ClickSenderEvent();
	
	public delegate void SendPress(ClickSenderEvent cse);
	
	public event SendPress Press;

	void OnPress(bool isDown)
	{
		click_sender_event.is_down = isDown;
		if (Press != null) Press(click_sender_event);
	}
}
