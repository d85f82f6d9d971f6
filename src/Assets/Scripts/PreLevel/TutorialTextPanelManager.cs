/*
 * Tutorial text panel. On start, its background size, label positions and line widths are scaled
 * by AppConfig's dialogsMulty, and SetTitle and SetDescription replace the texts.
 */
using UnityEngine;
/*Text panel in start of game in tutorial*/
public class TutorialTextPanelManager : MonoBehaviour
{
		public UILabel title; 
		public UILabel description; 
		public UISprite background;
		bool needMouse;
		bool currentStatus;
		float mouseLastTimeSwitch;
		float mouseDeltaTimeSwitch = 0.7f;
	
		void Start(){		
				background.transform.localScale = new Vector3(280, 120, 1) * AppConfig.Instance.dialogsMulty;
				title.transform.localPosition = new Vector3(0, 30, -1) * AppConfig.Instance.dialogsMulty;
				description.transform.localPosition = new Vector3(0, -10, -1) * AppConfig.Instance.dialogsMulty;
				// Line widths are rounded because lineWidth is an int; at a multiplier of 1.5, a
				// width of 200 becomes 300.
				title.lineWidth = Mathf.RoundToInt(title.lineWidth * AppConfig.Instance.dialogsMulty);
				description.lineWidth = Mathf.RoundToInt(description.lineWidth * AppConfig.Instance.dialogsMulty);
		}
	
		public void SetTitle(string text){	
				title.text = text;
				// Resizes the label to fit its new text.
				title.MakePixelPerfect();
		}

		public void SetDescription(string text){
				description.text = text;
				description.MakePixelPerfect();
		}
}
