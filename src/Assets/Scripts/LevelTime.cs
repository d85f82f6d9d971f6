using UnityEngine;
using System.Collections;

// This class is added onto the time prefabs, and handles it's behaviour
public class LevelTime : MonoBehaviour {
  public GameObject seconds_txt;
  public GameObject ten_seconds_txt;
  public GameObject minutes_txt;
  public GameObject l3_txt;
  public UISprite background;
  public delegate void SendInfo();
  public delegate void SendTaskInfo();
  public event SendInfo TimeFinishedEv;           // Send event when level finished
  public event SendTaskInfo TaskTimeCompletedEv;  // Can rotate cards
	/// <summary>
	/// Grows by elapsed time while the countdown runs. Begin does not reset it.
	/// </summary>
	[HideInInspector] public float totalTimeLeft;				// Used for scoring
  
  private UILabel _seconds_txt,_ten_seconds_txt,_minutes_txt,_l3_txt;
  private float _time_left;
  private int _level_time;											// Time for when the level starts
  private int _seconds_left;							              // Seconds left
  private int _seconds_drawn;
  private bool _update_timer;
  private int showAdditionalAnimation;
  
	private void Start() {              // Just init the time GUI
		_seconds_txt = seconds_txt.GetComponent<UILabel>();
		_seconds_txt.text = "0";
		_ten_seconds_txt = ten_seconds_txt.GetComponent<UILabel>();
		_ten_seconds_txt.text = "0";
		_minutes_txt = minutes_txt.GetComponent<UILabel>();
		_minutes_txt.text = "0";

    _seconds_txt.MakePixelPerfect();
    _ten_seconds_txt.MakePixelPerfect();
    _minutes_txt.MakePixelPerfect();
    

		StartCoroutine(InitBackground());
	}
  private IEnumerator InitBackground() {
    yield return new WaitForEndOfFrame();

    background.transform.localScale = new Vector3(82, 32, 1) * AppConfig.Instance.dialogsMulty;

  }

  private void Update() {					// Main function responsible for time countdawn
    if (_update_timer) {
      totalTimeLeft += Time.deltaTime;
      _time_left -= Time.deltaTime;
      // The whole-second value is floored, and Finished runs once it drops below 1. So Begin(30)
      // ends about 29 seconds later, when _time_left passes 1.0.
      _seconds_left = Mathf.FloorToInt(_time_left);					// Main updater
      // Labels are redrawn only when the whole-second value changes, not on every frame.
      if (_seconds_drawn != _seconds_left) {
   			_seconds_drawn = _seconds_left;
        DrawTime(_seconds_left);
      }
      if (_seconds_left < 1) {Finished();}
    }
  }
  private void DrawTime(int seconds_left) {
    // Splits seconds into three labels, e.g. 125 gives 2 minutes, 0 tens, 5 units. Minutes are not
    // capped at one digit.
    int minutes = Mathf.FloorToInt(seconds_left / 60);
    int seconds = seconds_left - (minutes * 60);
    int tens = Mathf.FloorToInt(seconds / 10);
    int units = seconds - (tens * 10);
    _seconds_txt.text = string.Empty + units;
    _ten_seconds_txt.text = string.Empty + tens;
    _minutes_txt.text = string.Empty + minutes;
  }
	public void Begin(int t) {					// Set time and start countdown
    // Calling Start here fetches the labels even if Begin runs before Unity's Start. It also
    // starts InitBackground again.
    Start();							// Just in case...
    _time_left = t;     // Set the timer value to the tasks time
    int minutes = Mathf.FloorToInt(t / 60);
    int seconds = t - (minutes * 60);
    int tens = Mathf.FloorToInt(seconds / 10);
    int units = seconds - (tens * 10);
    _seconds_txt.text = string.Empty + units;
    _ten_seconds_txt.text = string.Empty + tens;
    _minutes_txt.text = string.Empty + minutes;
	  _level_time = t;							//Remembers maximum time for bonus calculations
	  _seconds_left = t;
	  _update_timer = true;
	}
	private void Finished() {						// Called, when time is less then 1
    _seconds_txt.text = "0";
    _ten_seconds_txt.text = "0";
    _minutes_txt.text = "0";
    _update_timer = false;
		if (TimeFinishedEv != null) {TimeFinishedEv();}
	}
	
	
	/// <summary>
	/// Changes only the counters. The labels change on the next running Update, because
	/// _seconds_drawn no longer matches. The event fires on every call, even when t is 0.
	/// </summary>
	public void AddTime(int t, int showAdditionalAnimation = 0) {				//Used, when player closes 7 cards, and time is added
	  this.showAdditionalAnimation = showAdditionalAnimation;
	  _time_left += t;
	  _seconds_left += t;
	  if (_seconds_left > _level_time) {_level_time = _seconds_left;}						//Remembers maximum time for bonus calculations
	  if (TaskTimeCompletedEv != null) {TaskTimeCompletedEv();}		//task to have more then one rotation closed gets complate
	}
	
	public void Hide() {					// Hide the time, call on game completion
		_update_timer = false;
    NGUITools.SetActive(gameObject, false);
	}
	
	
	public void Pause() {					// Pauses when pause menu is called
		_update_timer = false;
	}
	public void Resume() {					// Resumes after pause is closed
	  // A pending AddTime amount is counted up on screen before the countdown restarts.
	  if (showAdditionalAnimation < 1) {
		_update_timer = true;
    }
    else {
      StartCoroutine(ShowAddtitionalTime());
    }
	}
	
  /// <summary>
  /// Counts the display up from _seconds_left minus the added amount to _seconds_left. Each step is
  /// RoundToInt(5 * deltaTime) + 1. At about 60 fps that rounds to 0, so it adds 1 per wait.
  /// </summary>
  private IEnumerator ShowAddtitionalTime() {
    int end = _seconds_left;
    int start = _seconds_left - showAdditionalAnimation;
    // Cleared first so a later Resume restarts the timer directly.
    showAdditionalAnimation = 0;

    DrawTime(start);
	  yield return new WaitForEndOfFrame();

    int speed = 5;
	  while (start < end){
	    yield return new WaitForSeconds(0.01f);
	    start += Mathf.RoundToInt(speed * Time.deltaTime) + 1;
	    DrawTime(start);
	  }

    // The last step can overshoot end, so the final value is drawn exactly.
    DrawTime(end);
    _update_timer = true;
	}
	
	public void Show() {
	  NGUITools.SetActive(gameObject, true);
	}
}
