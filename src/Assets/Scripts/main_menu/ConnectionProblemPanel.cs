/*
 * Panel shown on connection failures: reload restarts the app at the "Start" scene, and close only
 * hides the panel. Texts come from TextUtil when language strings are loaded, otherwise from fixed
 * English.
 */
using UnityEngine;
using System.Collections;

public class ConnectionProblemPanel : MonoBehaviour 
{
	public GameObject pop_ups_controller;
	public UILabel title;
	public GameObject close_btn;
	public GameObject reload_btn;
	public UILabel description;	

	private PopUpsControllerBase _pop_ups_controller;

	
	void Start()
	{
		// An empty language table means the localized keys cannot be used, so fixed English text
		// and a fixed button label are shown instead.
		if(TextUtil.Instance.lang.Count > 0){
			title.text 					= TextUtil.Instance.GetText("connection_problem_title");
			description.text			= TextUtil.Instance.GetText("connection_problem_description");

			ClickSender _cs				= reload_btn.GetComponent<ClickSender>();
			_cs.SetLabel(TextUtil.Instance.GetText("btn_reload"));
			_cs.MouseClick 				+= Reload;	
		} else {
			title.text 					= "Connection Problem";
			description.text			= "There was a problem connecting.";

			ClickSender _cs				= reload_btn.GetComponent<ClickSender>();
			_cs.SetLabel("Reload");
			_cs.MouseClick 				+= Reload;	
		}
		close_btn.GetComponent<ClickSender>().MouseClick += CloseMe;
				
	}
	
	private void Show()
	{
		// Looked up lazily here; CloseMe and Reload read it for the click sound, so Show must run
		// before either click.
		if(_pop_ups_controller == null)
		{
			_pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		}
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE()
	{		
		// Slides in to z -60, further along negative z than the -10 and -20 used by the other
		// popups.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0,-60);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable(); 
		settings.Add("position",new Vector3(0,0,-60));
		settings.Add("islocal",true); 
		settings.Add("time",0.3f); 
		settings.Add("easetype",iTween.EaseType.linear); 
		iTween.MoveTo(gameObject, settings);		
	}
	
	private void CloseMe(ClickSenderEvent cse)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		NGUITools.SetActive(gameObject, false);
	}

	private void Reload(ClickSenderEvent cse)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		// Reloads from the "Start" scene, so all state in the current scene is discarded.
		Application.LoadLevel("Start");
	}	
}
