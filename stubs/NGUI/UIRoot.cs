// Stand-in for NGUI's UIRoot (outside library): keeps the height the UI is laid out for; nothing is scaled to a screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
