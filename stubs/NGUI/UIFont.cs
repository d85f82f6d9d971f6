// Stand-in for NGUI's UIFont (outside library): a dynamic font's size and pixel size, read by UILabel.MakePixelPerfect.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public int dynamicFontSize = 16;
	public float pixelSize = 1f;
}
