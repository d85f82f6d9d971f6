/*
 * Runs the in-game pause popup. Start fills in the localized title and description and routes both
 * the close and resume buttons to CloseMe. CloseMe hides the popup and resumes the level through
 * LevelModel. ShowIE places the panel half a screen width to the right, then slides it to the
 * centre over 0.3 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PauseGame: MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject resume_btn;
	public GameObject description_txt_go;
	
	private PopUpsControllerGame _pop_ups_controller;
	
	void Start()
	{
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		UILabel label;
		label = label_txt.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("label_pause");
		
		label = description_txt_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("info_pause");
		
		ClickSender click_sender;
		click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick += CloseMe;
		
		
		click_sender = resume_btn.GetComponent<ClickSender>();
		click_sender.SetLabel(TextUtil.Instance.GetText("btn_resume"), "");
		// Resume and close share one handler, so both simply unpause.
		click_sender.MouseClick += CloseMe;
	}
	
	
	private void Show()
	{
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE() 
	{
		// Starts off-screen to the right. The width is scaled by pixelSize to match the tween's
		// local units, so the slide begins from outside the view.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0.0f, -10.0f);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0.0f, 0.0f, -10.0f));
		settings.Add("islocal", true);
		settings.Add("time", 0.30f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
	}
	
	private void CloseMe(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		NGUITools.SetActive(gameObject, false);
		// Hiding comes before unpausing; the popup is gone by the time the level resumes.
		LevelModel.Instance.PauseLevel(false);
	}
}
