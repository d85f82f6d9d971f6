/*
 * Confirmation popup for leaving a level mid-game: close and resume both hide it and unpause the
 * level, while exit goes back to the map. Labels and click handlers are bound once in Start, so
 * _pop_ups_controller is set before any click.
 */
using UnityEngine;
using System.Collections;

public class ExitGame : MonoBehaviour 
{
	public GameObject pop_ups_controller_go;
	public GameObject game_go;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject resume_btn;
	public GameObject exit_btn;
	public GameObject description_txt_go;
	
	private PopUpsControllerGame _pop_ups_controller;
	
	
	void Start()
	{
		_pop_ups_controller	= pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		
		UILabel label 	= label_txt.GetComponent<UILabel>();
		label.text 	= TextUtil.Instance.GetText("label_exit");
		
		label 			= description_txt_go.GetComponent<UILabel>();
		label.text 	= TextUtil.Instance.GetText("info_exit");
		
		ClickSender cs				= close_btn.GetComponent<ClickSender>();
		cs.MouseClick 				+= CloseMe;
		
		cs							= resume_btn.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_resume"));
		cs.MouseClick 				+= CloseMe;

		cs							= exit_btn.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_exitNow"));
		cs.MouseClick 				+= EndGame;
	}
	
	private void Show()
	{
		StartCoroutine(ShowIE());
	}
	
	private IEnumerator ShowIE()
	{		
		// Starts half a screen width to the right, then tweens to the centre at z -10.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize,0,-10);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable(); 
		settings.Add("position",new Vector3(0,0,-10));
		settings.Add("islocal",true); 
		settings.Add("time",0.3f); 
		settings.Add("easetype",iTween.EaseType.linear); 
		iTween.MoveTo(gameObject, settings);		
	}

	private void EndGame(ClickSenderEvent cse)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}

		// In puzzle mode, collected wild cards are removed from the Game component before leaving.
		// If game_go is not assigned, the object is found by the name "Game".
		if(LevelModel.Instance.level.mode == "puzzle")
		{
			if(game_go == null)
			{
				game_go = GameObject.Find("Game");
			}
			Game game = game_go.GetComponent<Game>();
			game.RemoveCollectedWildCards();
		}
			
		_pop_ups_controller.GoToMap();
	}
	
	/// <summary>
	/// The default null lets it be called without an event; the close and resume buttons both use
	/// it.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		NGUITools.SetActive(gameObject, false);
		LevelModel.Instance.PauseLevel(false);
	}
	

}
