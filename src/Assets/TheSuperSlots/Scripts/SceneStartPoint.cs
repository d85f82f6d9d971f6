/*
 * Picks a resolution tier from the screen width when the object wakes. It stores the tier's asset
 * suffix and pixel-size factor in public static fields, then scales this object's UIRoot height by
 * that factor before showing the main panel.
 */
using UnityEngine;

public class SceneStartPoint : MonoBehaviour {

	public  	UIPanel             mainPanel;
	public static float 			PIXEL_SIZE = 1.0f;
	public static string 		RESOLUTION_SUFFIX = string.Empty;

	public const int 			FREE_RESOLUTION_TYPE 					= 0;
	public const int 			SD_RESOLUTION_TYPE			= 1;
	public const int 			HD_RESOLUTION_TYPE			= 2;
	public const int 			SHD_RESOLUTION_TYPE			= 3;
	public const int 			SSD_RESOLUTION_TYPE			= 4;
	public const int 			FHD_RESOLUTION_TYPE			= 5;

	private const int        SDResolutionCutOff  = 480;
	private const int        SSDResolutionCutOff = 800;
	private const int        HDResolutionCutOff  = 960;
	private const int        FHDResolutionCutOff = 1720;
	private const int        SHDResolutionCutOff = 2560;

	public static string AVATAR_TYPE = "small";
	public static int				RESOLUTION_TYPE;

	private void Awake() {
		// define resolution type
		int width = Screen.width;
		// Thresholds run from widest down, so each width lands in the highest tier it reaches. For
		// example, width 1080 fails 2560 and 1720 but passes 960, giving HD. Any width under 800
		// is SD.
		if (width >= SHDResolutionCutOff) {
			RESOLUTION_TYPE = SHD_RESOLUTION_TYPE;
		} else if(width >= FHDResolutionCutOff){
			RESOLUTION_TYPE = FHD_RESOLUTION_TYPE;
		} else if (width >= HDResolutionCutOff) {
			RESOLUTION_TYPE = HD_RESOLUTION_TYPE;
		} else if(width >= SSDResolutionCutOff){
			RESOLUTION_TYPE = SSD_RESOLUTION_TYPE;
		} else {
			RESOLUTION_TYPE = SD_RESOLUTION_TYPE;
		}

		switch (RESOLUTION_TYPE) {
		case SHD_RESOLUTION_TYPE:
			RESOLUTION_SUFFIX = "@4x";
			PIXEL_SIZE = 0.5f;
			break;
		case FHD_RESOLUTION_TYPE:
			RESOLUTION_SUFFIX = "@4x";
			PIXEL_SIZE = 0.67f;
			break;
		case HD_RESOLUTION_TYPE:
			RESOLUTION_SUFFIX = "@2x";
			PIXEL_SIZE = 1.2f;
			break;
		case SSD_RESOLUTION_TYPE:
			RESOLUTION_SUFFIX = "@2x";
			PIXEL_SIZE = 1.5f;
			break;
		case SD_RESOLUTION_TYPE:
			RESOLUTION_SUFFIX = string.Empty;
			PIXEL_SIZE = 2.0f;
			break;
		}

		// This call must come after the switch, because the height uses the PIXEL_SIZE just
		// chosen.
		UpdateHeight();

		if (mainPanel != null) {
			NGUITools.SetActive(mainPanel.gameObject, true);
		}
	}

	private void UpdateHeight() {
		UIRoot uiRoot = gameObject.GetComponent<UIRoot>();
		if (uiRoot != null) {
			// For example, the HD factor 1.2 with a screen height of 1920 gives a manualHeight of
			// 2304. If this object has no UIRoot, nothing is scaled.
			uiRoot.manualHeight = Mathf.RoundToInt(Screen.height * PIXEL_SIZE);
		}
	}
}
