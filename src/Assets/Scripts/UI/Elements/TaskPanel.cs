/*
 * Before a level starts, a panel lists the level's tasks, and when it closes it sends their icons
 * to a corner of the screen. Unless the level mode is "blitz", Start sizes the background to the
 * task count and moves the character and play button to fit it. It then fills one label and one
 * icon for each entry in LevelModel tasks and tasks_values, and starts InitPanelPosition. Show
 * slides the panel in from above. Clicking play runs CloseMe, which tweens the icons to the
 * top-left corner and hides the panel parts; 0.5 s later TweenFinished updates Task_info and
 * unpauses the level.
 */
using System.Collections;
using UnityEngine;

public class TaskPanel : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public GameObject info_1_go;
	public GameObject info_2_go;
	public GameObject info_3_go;
	public GameObject info_4_go;
	public GameObject t_goal_go;
	public GameObject t_deck_go;
	public GameObject t_time_go;
	public GameObject t_table_go;
	public GameObject t_streak_go;
	public GameObject t_no_joker_go;
	public GameObject play_btn_go;
	public GameObject task_bg_go;
	public GameObject bg_1_go;
	public UISprite bg_full;
	public GameObject man_head_go;
	public GameObject man_body_go;

	private int[] _bg_heights;
	/// <summary>
	/// Filled in Start and read again by CloseMe, so CloseMe relies on Start having run past the
	/// blitz check.
	/// </summary>
	private GameObject[] _infos;
	private GameObject[] _icons;

	private PopUpsControllerGame _pop_ups_controller;
	
	// Use this for initialization
	void Start ()
	{
		// In blitz mode nothing is set up: the arrays, the controller and the play handler all
		// stay unset.
		if(LevelModel.Instance.level.mode == "blitz")
		{
			return;
		}
		
		int one_y = 180;
		int one_height = 60;
		
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		
		_bg_heights = new int[] {one_y, one_y+one_height, one_y+one_height*2, one_y+one_height*3 };
		_infos = new GameObject[]{info_1_go, info_2_go, info_3_go, info_4_go};
		_icons = new GameObject[]{t_goal_go, t_deck_go, t_time_go, t_table_go, t_streak_go, t_no_joker_go};
		
		Vector3 bg_scale = task_bg_go.transform.localScale;
		// The task count must be 1 to 4 to index this array; with 180 and 60, three tasks give a
		// height of 300.
		bg_scale.y = _bg_heights[LevelModel.Instance.level.tasks.Count - 1];
		task_bg_go.transform.localScale = bg_scale;
		
		// Extra height beyond the one-task size, halved because the background grows both ways; 3
		// tasks give (300-180)*0.5 = 60, so the head and body move up by 30.
		float loc_height = (bg_scale.y - _bg_heights[0])*0.5f;
		
		Vector3 man_head_position = man_head_go.transform.localPosition;
		man_head_position.y += loc_height - 30f;
		
		man_head_go.transform.localPosition = man_head_position;
		
		Vector3 man_body_position = man_body_go.transform.localPosition;
		man_body_position.y += loc_height - 30f;
		man_body_go.transform.localPosition = man_body_position;

		Vector3 play_btn_position = play_btn_go.transform.localPosition;
		// Places the button near the bottom edge; at height 300 it sits at -150 plus 20 scaled
		// units.
		play_btn_position.y = -bg_scale.y * 0.5f + 20f*AppConfig.Instance.dialogsMulty;
		play_btn_go.transform.localPosition = play_btn_position;

		ClickSender play = play_btn_go.GetComponent<ClickSender>();
		play.SetLabel(TextUtil.Instance.GetText("btn_play"), "");
		play.MouseClick += CloseMe;
		
		Vector3 position;
		UILabel lbl;
		GameObject icon;
		string[] rep;
		
		for(int i = 0; i<LevelModel.Instance.level.tasks.Count; i++)
		{
			NGUITools.SetActive(_infos[i], true);
			
			rep = new string[] { ""+LevelModel.Instance.level.tasks_values[i] };
			
			lbl = _infos[i].GetComponent<UILabel>();
			lbl.text = TextUtil.Instance.GetText("task_"+LevelModel.Instance.level.tasks[i], rep);
			
			position = _infos[i].transform.localPosition;
			// Centres the rows around zero, 60 apart; for 3 tasks, i = 0, 1, 2 gives 60, 0 and
			// -60.
			position.y = (LevelModel.Instance.level.tasks.Count*0.5f)*one_height - i*one_height - one_height*0.5f;
			
			_infos[i].transform.localPosition = position;
			
			// Task ids index the six icons, so each id must be 0 to 5, and a repeated id would
			// reuse one icon.
			icon = _icons[LevelModel.Instance.level.tasks[i]];
			NGUITools.SetActive(icon, true);
			
			position = icon.transform.localPosition;
			position.y = (LevelModel.Instance.level.tasks.Count*0.5f)*one_height - i*one_height - one_height*0.5f;
			
			icon.transform.localPosition = position;
			TaskIcon task_icon = icon.GetComponent<TaskIcon>();
			task_icon.LabelValue(rep[0]);
		}
		
		StartCoroutine(InitPanelPosition());
	}
	
	void Show()
	{
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE()
	{
		// Starts half a screen height above the centre in local units, then after one frame slides
		// to the centre in 0.3 s.
		transform.localPosition = new Vector3(0, Screen.height*0.5f*AppConfig.Instance.pixelSize, -10);
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -10));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);

		AppConfig.Instance.ShowTimeLog();
	}

	IEnumerator InitPanelPosition()
	{
		yield return new WaitForEndOfFrame();

		// Enabled one frame after Start's layout, and the full background is rescaled one frame
		// later still.
		PanelPositionInit pi = gameObject.GetComponent<PanelPositionInit>();
		pi.enabled = true;

		yield return new WaitForEndOfFrame();

		//backgrounds update
		
		bg_full.transform.localScale = new Vector3(Screen.width*1.5f, Screen.height*2.5f, 1);
	}
	
	void CloseMe(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		GameObject icon;
		
		for(int i = 0; i<LevelModel.Instance.level.tasks.Count; i++)
		{
			NGUITools.SetActive(_infos[i], false);
			
			icon = _icons[LevelModel.Instance.level.tasks[i]];
			
			Vector3 icon_pos = icon.transform.localPosition;
			// Screen.width/2 is integer division, so an odd width drops half a pixel before
			// scaling; the result is then floored.
			float new_x = -Screen.width/2*AppConfig.Instance.pixelSize + 30f*AppConfig.Instance.dialogsMulty;
			icon_pos.x = Mathf.FloorToInt(new_x);
			// Icons stack down the left edge at half size, 95 scaled units apart, starting 120
			// below the top.
			icon_pos.y = Screen.height/2*AppConfig.Instance.pixelSize - i*95*AppConfig.Instance.dialogsMulty - 120f*AppConfig.Instance.dialogsMulty;
			
			Vector3 icon_scale = icon.transform.localScale;
			icon_scale.x /= 2;
			icon_scale.y /= 2;
			
			TweenPosition tw_pos = TweenPosition.Begin(icon, 0.5f, icon_pos);
			TweenScale tw_scale = TweenScale.Begin(icon, 0.5f, icon_scale);
		}
		
		NGUITools.SetActive(play_btn_go, false);
		NGUITools.SetActive(task_bg_go, false);
		NGUITools.SetActive(bg_full.gameObject, false);
		NGUITools.SetActive(man_head_go, false);
		NGUITools.SetActive(man_body_go, false);
		
		// The delay matches the 0.5 s tweens, so the summary changes once the icons have arrived.
		Invoke("TweenFinished", 0.5f);
	}
	
	void TweenFinished()
	{
		// Needs an object named Task_info in the scene; slot 0 of its description receives
		// active_goal_cards.
		GameObject ti_go = GameObject.Find("Task_info");
		TaskInfo ti = ti_go.GetComponent<TaskInfo>();
		ti.UpdateDescription(0, LevelModel.Instance.active_goal_cards.ToString());
		
		NGUITools.SetActive(gameObject, false);
		
		// The level is unpaused only after the panel has been hidden.
		LevelModel.Instance.PauseLevel (false);
	}
}
