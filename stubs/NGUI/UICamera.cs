// Stand-in for NGUI's UICamera (outside library): the camera and touch position of the event being handled (null / zero when none).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;
}
