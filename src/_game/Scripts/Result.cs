/*
 * Builds and runs the end-of-level result dialog: it shows the earned stars, the score and coins,
 * a pass or fail line for each level task, and then routes the player onward. Start wires the
 * buttons and launches the Init coroutine, which reads LevelModel and PlayerModel, sends stats
 * events and lays out the task rows. Show slides the dialog and the friends list into view with
 * iTween. Continue and CloseMe decide what comes next: a friend-passed popup, or GoOn, which picks
 * between the promo and the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Result : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public UILabel title_label;
	public GameObject close_btn, play_btn, invite_all_btn;
	public UILabel failure_reason, failure_help, success_coins, success_score;
	public UIPanel successPanel, failPanel;
	public UILabel score_value, coins_value;
	public GameObject star_1_go, star_2_go, star_3_go;
	public UISprite photo;
	public GameObject resultsBlock;
	public GameObject tasksBlock;
	public UISprite characterBase, characterTop;
	/// <summary>
	/// When false, task rows get a fixed line width, wider vertical spacing, and the friends list
	/// is animated up from below the screen instead of in from the side.
	/// </summary>
	public bool tablet_mode;
	public GameObject friends_list_go;

	PopUpsControllerGame _pop_ups_controller;
	/// <summary>
	/// Original star size, captured in Init before the stars are hidden; AnimateStar and
	/// ScaleStarBack scale relative to it, so it must be set before either runs.
	/// </summary>
	Vector3 _star_scale;
	/// <summary>
	/// Set by CloseMe just before it opens the "friendpassed" panel, so that panel can read which
	/// friend was overtaken.
	/// </summary>
	[HideInInspector] public UserVO passedFriend;
	/// <summary>
	/// Preplaced task row slots, indexed the same as level.tasks; rows beyond the level's task
	/// count are hidden in Init.
	/// </summary>
	public TaskResult[] tasks;

	void Start()
	{

		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();

		title_label.text = TextUtil.Instance.GetText("text_level") + " " + LevelModel.Instance.current_level;

		ClickSender close_cs = close_btn.GetComponent<ClickSender>();
		close_cs.MouseClick += CloseMe;

		ClickSender play_cs = play_btn.GetComponent<ClickSender>();
		play_cs.MouseClick += Continue;

		// The invite button is optional, so dialog variants without it still work.
		if(invite_all_btn != null) {
			ClickSender invite_all_cs = invite_all_btn.GetComponent<ClickSender>();
			invite_all_cs.SetLabel(TextUtil.Instance.GetText("btn_inviteAll"));
			invite_all_cs.MouseClick += InviteAll;
			Debug.Log("InviteAll bind");
		}

		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		// Init waits two frames before reading the star scale and positions.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		_star_scale = star_1_go.transform.localScale;
		NGUITools.SetActive(star_1_go, false);
		NGUITools.SetActive(star_2_go, false);
		NGUITools.SetActive(star_3_go, false);
		int stars = 0;

		string statsStars = string.Empty;

		// Stars are stored under a zero-based key, so level number 5 reads key 4. Without an entry
		// no star is shown and the stats calls get an empty star string.
		if (PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1))
		{

			stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number - 1];

			int level_number = LevelModel.Instance.level.number;
			// Any star count other than 2 or 3, including 0, is reported as "one_star".
			statsStars = "one_star";
			if (stars == 2) statsStars = "two_stars";
			if (stars == 3) statsStars = "three_stars";
			AppModel.Instance.SendStats_post_stars_num(statsStars, level_number);

			// Each further star is activated and pops in 0.4 s after the previous one.
			if (stars > 0) {
				NGUITools.SetActive(star_1_go, true);
				AnimateStar(star_1_go, 0f);
			}

			if (stars > 1) {
				NGUITools.SetActive(star_2_go, true);
				AnimateStar(star_2_go, 0.4f);
			}

			if (stars > 2) {
				NGUITools.SetActive(star_3_go, true);
				AnimateStar(star_3_go, 0.8f);
			}
        }

		if (LevelModel.Instance.won)
		{
			if (failPanel != null) failPanel.enabled = false;

			int buyer = 0;

			if (LevelModel.Instance.isBuyer) {
				buyer = 1;
			}

			AppModel.Instance.SendStats_post_bubble_delta(LevelModel.Instance.cardsLeftInDeck, buyer, LevelModel.Instance.current_level, statsStars);

			if (photo != null)
			{
				photo.spriteName = "tablet_prelevel_photo";
				photo.enabled = true;
			}
			// Inserts thousands separators from the right. For 1234567 (length 7), comma_index
			// starts at 4 giving "1234,567", then 1 giving "1,234,567". Each insert is left of the
			// previous index, so earlier inserts don't shift later positions.
			string score_str = LevelModel.Instance.score.ToString();
			for(int comma_index = score_str.Length - 3; comma_index > 0; comma_index -= 3) {
				score_str = score_str.Substring(0, comma_index) + "," + score_str.Substring(comma_index);
			}
			score_value.text = score_str;
			coins_value.text = LevelModel.Instance.gold_won.ToString();

			ClickSender play_cs = play_btn.GetComponent<ClickSender>();
			if(AppModel.Instance.user_type == "fb")
				play_cs.SetLabel(TextUtil.Instance.GetText("btn_share"));
			else
				play_cs.SetLabel(TextUtil.Instance.GetText("btn_continue"));

			AppModel.Instance.GetLevelBackgroundIfNeeded(LevelModel.Instance.level.number, 0);
		}
		else
		{
			if (successPanel != null) successPanel.enabled = false;

			AppModel.Instance.SendStats_post_cages_fail(LevelModel.Instance.active_goal_cards, LevelModel.Instance.current_level);

			if (photo != null)
			{
				photo.spriteName = "tablet_prelevel_photo_fail";
				photo.enabled = true;
			}
			if (characterBase != null && characterTop != null)
			{
				characterTop.enabled = false;
				characterBase.spriteName = "character_result_fail";
				characterBase.MakePixelPerfect();
			}
			// A lost level always shows zero coins, whatever gold_won holds.
			coins_value.text = "0";

			string score_str = LevelModel.Instance.score.ToString();
			for(int comma_index = score_str.Length - 3; comma_index > 0; comma_index -= 3) {
				score_str = score_str.Substring(0, comma_index) + "," + score_str.Substring(comma_index);
			}
			score_value.text = score_str;
			ClickSender play_cs = play_btn.GetComponent<ClickSender>();

			play_cs.SetLabel(TextUtil.Instance.GetText("btn_finish"));
		}

		// Indexed by the task id itself, so task id 2 reports "no_time".
		string[] lost_reasons = new string[9] {"no_goal", "no_card_deck", "no_time", "no_card_left", "no_streak", "no_joker", "no_points", "no_card_table", "no_star"};

		bool failTaskSent = false;

		if (LevelModel.Instance.level != null && LevelModel.Instance.level.tasks != null)
		{
			for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
			{
				// A task with no matching value is reported as an error and skipped, leaving that
				// row unfilled.
				if(LevelModel.Instance.level.tasks_values == null || LevelModel.Instance.level.tasks_values.Count <= i) {
					AppModel.Instance.SendStats_error("game", "LevelModel.Instance.level.tasks_values less than " + i);
					continue;
				}
				string[] s_args = new string[1] { LevelModel.Instance.level.tasks_values[i].ToString()};
				if (!tablet_mode) {
					tasks[i].description.lineWidth = Mathf.RoundToInt(260 * AppConfig.Instance.dialogsMulty);
					tasks[i].description.MakePixelPerfect();
				}
				if (LevelModel.Instance.tasks_results.ContainsKey(LevelModel.Instance.level.tasks[i])) {

				} else {
					Debug.LogWarning("not exists");
				}
					// A task counts as passed only when its id is in tasks_results with a true
					// value; a missing entry counts as failed.
					if (LevelModel.Instance.tasks_results.ContainsKey(LevelModel.Instance.level.tasks[i]) && LevelModel.Instance.tasks_results[LevelModel.Instance.level.tasks[i]])
						tasks[i].Succes(TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], s_args));
					else {
						tasks[i].Fail(TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], s_args));
						// Only the first failed task in list order is sent as the level-fail
						// reason.
						if(!failTaskSent) {
							failTaskSent = true;
							AppModel.Instance.SendStats_post_level_fail(lost_reasons[LevelModel.Instance.level.tasks[i]], LevelModel.Instance.current_level);
						}
					}
					
					Vector3 pos = tasks[i].transform.localPosition;
				// Rows are centred around the task count. With 3 tasks, i = 0, 1, 2 give y = 40,
				// -10 and -60 before the dialogsMulty and 1.1 factors.
				pos.y = -20 - 50 * i + 20 * LevelModel.Instance.level.tasks.Count;
				pos.y = pos.y * AppConfig.Instance.dialogsMulty;
				if (!tablet_mode) pos.y = pos.y * 1.1f;
				tasks[i].transform.localPosition = pos;
			}
		}





		//
		// blitz level
		//
		if(LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "blitz") {

			// Blitz levels reuse the first row for one score-and-time line and hide every other
			// slot.
			int i = 0;
			// Time left is rounded to whole seconds for the text.
			string[] s_args = new string[2] {LevelModel.Instance.score.ToString(), Mathf.RoundToInt(LevelModel.Instance.totalLevelTimeLeft).ToString()};
			if(tablet_mode) {
				tasks[i].description.lineWidth = Mathf.RoundToInt(260 * AppConfig.Instance.dialogsMulty);
				tasks[i].description.MakePixelPerfect();
			}
			if(LevelModel.Instance.won) {
				tasks[i].Succes(TextUtil.Instance.GetText("task_blitz", s_args));
			} else {
				tasks[i].Fail(TextUtil.Instance.GetText("task_blitz", s_args));
			}
			
			Vector3 pos = tasks[i].transform.localPosition;
			pos.y = -20 - 40 * i + 20 * LevelModel.Instance.level.tasks.Count;
			pos.y = pos.y * AppConfig.Instance.dialogsMulty;
			if(!tablet_mode)
				pos.y = pos.y * 1.3f;
			tasks[i].transform.localPosition = pos;

			for(int j=i+1; j<tasks.Length; j++) {
				NGUITools.SetActive(tasks[j].gameObject, false);
			}


		}  else {
			// no time mode

			for(int i = LevelModel.Instance.level.tasks.Count; i<tasks.Length; i++) {
				NGUITools.SetActive(tasks[i].gameObject, false);
			}
		}




		float character_scale = 1;
		// Shrinks the character when there are more rows: 3 tasks give 0.9 and 4 or more give
		// 0.75.
		if(LevelModel.Instance.level.tasks.Count > 2) character_scale = 0.9f;
		if(LevelModel.Instance.level.tasks.Count > 3) character_scale = 0.75f;
		if(character_scale < 1 && characterBase != null && characterTop != null) {
			characterTop.transform.localScale *= character_scale;
			characterBase.transform.localScale *= character_scale;
		}


		// With 4 or more tasks, moves the results block down 17 units, scaled by dialogsMulty, and
		// makes the play button's collider 20 units shorter to make room.
		if (LevelModel.Instance.level.tasks.Count > 3 && resultsBlock != null) {
			resultsBlock.transform.localPosition -= new Vector3(0, 17, 0) * AppConfig.Instance.dialogsMulty;
			ClickSender play_cs = play_btn.GetComponent<ClickSender>();
			play_cs.colliding_sprite.transform.localScale -= new Vector3(0, 20, 0) * AppConfig.Instance.dialogsMulty;
		}

		StartCoroutine(ShowAdsAfterTime(1f));
	}

	IEnumerator ShowAdsAfterTime(float time)
	{
		yield return new WaitForSeconds(time);
	}

	void Show() {
		StartCoroutine(ShowIE());
	}

	/// <summary>
	/// The dialog starts half a screen width to the right and slides to x = 0 in 0.3 s.
	/// </summary>
	IEnumerator ShowIE() {
		UIPanel frPanel = friends_list_go.GetComponent<UIPanel>();

		

		frPanel.enabled = false;
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -10);
		Vector3 fr_pos = Vector3.one;

		// Outside tablet mode the friends list is parked just below the screen, then moved 10%
		// lower after a frame, before it slides up.
		if(!tablet_mode) {
			fr_pos = friends_list_go.transform.localPosition;
			fr_pos.y = -Screen.height * AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
			frPanel.enabled = true;
		} 

		yield return new WaitForEndOfFrame();

		if (!tablet_mode) {
			fr_pos.y = -Screen.height * 1.1f * AppConfig.Instance.pixelSize;
			friends_list_go.transform.localPosition = fr_pos;
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0f, -10));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);

		// In tablet mode the list is pushed 50 × dialogsMulty to the right, then slides back to
		// the position it had. The 0.3 s delay makes it start once the dialog has arrived.
		if(tablet_mode) {

			fr_pos = friends_list_go.transform.localPosition;

			friends_list_go.transform.localPosition = new Vector3(50 * AppConfig.Instance.dialogsMulty, fr_pos.y, fr_pos.z);
			frPanel.enabled = true;

			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal", true);
			settings.Add("time", 0.3f);
			settings.Add("easetype", iTween.EaseType.easeOutCirc);
			settings.Add("delay", 0.3f);
			iTween.MoveTo(friends_list_go, settings);
		} else {


			// Outside tablet mode the list ends half a screen height down, less 12 × dialogsMulty,
			// and starts 0.5 s after the dialog begins moving.
			fr_pos.y = -Screen.height * 0.5f * AppConfig.Instance.pixelSize - 12 * AppConfig.Instance.dialogsMulty;



			settings = new Hashtable();
			settings.Add("position", fr_pos);
			settings.Add("islocal", true);
			settings.Add("time", 0.3f);
			settings.Add("easetype", iTween.EaseType.linear);
			settings.Add("delay", 0.5f);
			iTween.MoveTo(friends_list_go, settings);
		}

	}

	void AnimateStar(GameObject star_go, float delay)
	{
		// A star grows from 1% to 140% of its original size over 0.4 s. ScaleStarBack then settles
		// it back to 100%.
		Vector3 star_scale = _star_scale * 0.01f;
		star_go.transform.localScale = star_scale;
		Vector3 new_scale = _star_scale * 1.4f;
		TweenScale tween = TweenScale.Begin(star_go, 0.4f, new_scale);
		tween.onFinished += ScaleStarBack;
		tween.delay = delay;
	}

	void ScaleStarBack(UITweener ui_tween)
	{
		if (ui_tween != null)
		{
			// Unsubscribes first so the settle-back tween's own finish does not trigger another
			// bounce.
			ui_tween.onFinished -= ScaleStarBack;
			TweenScale tween = TweenScale.Begin(ui_tween.gameObject, 0.2f, _star_scale);
			tween.delay = 0f;
		}
	}

	void Continue(ClickSenderEvent cse)
	{
		
		// try_again records whether the next step should offer a retry; only a lost level sets it.
		if (LevelModel.Instance.won) {
			AppModel.Instance.try_again = false;

			// Facebook users post the level completion with the same zero-based star lookup Init
			// uses, or 0 stars when there is no entry.
			if(AppModel.Instance.user_type == "fb") {
				int stars = 0;
				if (PlayerModel.Instance.player.stars.ContainsKey(LevelModel.Instance.level.number - 1)) {
					stars = PlayerModel.Instance.player.stars[LevelModel.Instance.level.number - 1];
				}
				FacebookController.Instance.DoCompleteLevelCall(LevelModel.Instance.level.number, LevelModel.Instance.score, stars);
			}
		} else {
			AppModel.Instance.try_again = true;
		}
		CloseMe(null);
	}

	void InviteAll(ClickSenderEvent cse) {
		Debug.Log("InviteAll click");
		// Guests are first sent to the Facebook login panel, reusing the click event with a
		// changed panel id.
		if(AppModel.Instance.user_type == "guest") {
			cse.panel_id = "facebook_login";
			_pop_ups_controller.ShowPanel(cse);
		} else {
			FacebookController.Instance.ShowInviteFriends();
		}
	}

	void CloseMe(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));


		bool has_advanced_level = LevelModel.Instance.has_advanced_level;
		int player_max_level = PlayerModel.Instance.player.max_level;
		
		if(PlayerModel.Instance.friends != null)
		foreach (KeyValuePair<string, UserVO> friend in PlayerModel.Instance.friends) {
			// Fires only when this play advanced the player and their max level is exactly one
			// above a friend's. Only the first such friend in enumeration order is shown.
			if(has_advanced_level && player_max_level == friend.Value.max_level + 1) {
				ClickSenderEvent passed_event = new ClickSenderEvent();
				passed_event.panel_id = "friendpassed";
				passed_event.clicked_game_object = this.gameObject;
				passedFriend = friend.Value;
				_pop_ups_controller.ShowPanel(passed_event);

				// Hides the dialog and returns without calling GoOn, so routing stops here.
				NGUITools.SetActive(gameObject, false);
				return;
			}
		}

		NGUITools.SetActive(gameObject, false);
		GoOn();
	}

	// The promo every PROMO_LEVELS_DELTA tries, else the map; "friendpassed" goes on here too.
	public void GoOn()
	{
		// A missing "levels_tries" key counts as 0, which never triggers the promo. With
		// PROMO_LEVELS_DELTA 5, a count of 10 shows the promo and resets the counter to 0.
		int levels_tries = 0;
		if(PlayerPrefs.HasKey("levels_tries")) {
			levels_tries = PlayerPrefs.GetInt("levels_tries");
		}
		if(levels_tries > 0 && levels_tries % AppConfig.Instance.PROMO_LEVELS_DELTA == 0) {
			PlayerPrefs.SetInt("levels_tries", 0);
			_pop_ups_controller.GoToPromo();
		} else {
			_pop_ups_controller.GoToMap();
		}
	}

	/// <summary>
	/// Thin wrapper that sends the player straight to the map, with no promo check.
	/// </summary>
	void GoToMap()
	{
		_pop_ups_controller.GoToMap();
	}
}
