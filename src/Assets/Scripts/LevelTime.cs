using UnityEngine;
using System.Collections;

// This class is added onto the time prefabs, and handles it's behaviour
public class LevelTime : MonoBehaviour {
  public GameObject l0_txt;
  public GameObject l1_txt;
  public GameObject l2_txt;
  public GameObject l3_txt;
  public UISprite background;
  public delegate void SendInfo();
  public delegate void SendTaskInfo();
  public event SendInfo TimeFinishedEv;           // Send event when level finished
  public event SendTaskInfo TaskTimeCompletedEv;  // Can rotate cards
	[HideInInspector] public float totalTimeLeft;				// Used for scoring
  
  private UILabel _l0_txt,_l1_txt,_l2_txt,_l3_txt;
  private float _c_float;
  private int _level_time;											// Time for when the level starts
  private int _c;							              // Seconds left
  private int _c_last_draw;
  private bool _update_timer;
  private int showAdditionalAnimation;
  
	private void Start() {              // Just init the time GUI
		_l0_txt = l0_txt.GetComponent<UILabel>();
		_l0_txt.text = "0";
		_l1_txt = l1_txt.GetComponent<UILabel>();
		_l1_txt.text = "0";
		_l2_txt = l2_txt.GetComponent<UILabel>();
		_l2_txt.text = "0";

    _l0_txt.MakePixelPerfect();
    _l1_txt.MakePixelPerfect();
    _l2_txt.MakePixelPerfect();
    

		StartCoroutine(InitBackground());
	}
  private IEnumerator InitBackground() {
    yield return new WaitForEndOfFrame();

    background.transform.localScale = new Vector3(82, 32, 1) * AppConfig.Instance.dialogsMulty;

  }

  private void Update() {					// Main function responsible for time countdawn
    if (_update_timer) {
      totalTimeLeft += Time.deltaTime;
      _c_float -= Time.deltaTime;
      _c = Mathf.FloorToInt(_c_float);					// Main updater
      if (_c_last_draw != _c) {
   			_c_last_draw = _c;
        DrawTime(_c);
      }
      if (_c < 1) {Finished();}
    }
  }
  private void DrawTime(int c) {
    int m = Mathf.FloorToInt(c / 60);
    int rS = c - (m * 60);
    int dS = Mathf.FloorToInt(rS / 10);
    int rdS = rS - (dS * 10);
    _l0_txt.text = string.Empty + rdS;
    _l1_txt.text = string.Empty + dS;
    _l2_txt.text = string.Empty + m;
  }
	public void Begin(int t) {					// Set time and start countdown
    Start();							// Just in case...
    _c_float = t;     // Set the timer value to the tasks time
    int m = Mathf.FloorToInt(t / 60);
    int rS = t - (m * 60);
    int dS = Mathf.FloorToInt(rS / 10);
    int rdS = rS - (dS * 10);
    _l0_txt.text = string.Empty + rdS;
    _l1_txt.text = string.Empty + dS;
    _l2_txt.text = string.Empty + m;
	  _level_time = t;							//Remembers maximum time for bonus calculations
	  _c = t;
	  _update_timer = true;
	}
	private void Finished() {						// Called, when time is less then 1
    _l0_txt.text = "0";
    _l1_txt.text = "0";
    _l2_txt.text = "0";
    _update_timer = false;
		if (TimeFinishedEv != null) {TimeFinishedEv();}
	}
	
	
	public void AddTime(int t, int showAdditionalAnimation = 0) {				//Used, when player closes 7 cards, and time is added
	  this.showAdditionalAnimation = showAdditionalAnimation;
	  _c_float += t;
	  _c += t;
	  if (_c > _level_time) {_level_time = _c;}						//Remembers maximum time for bonus calculations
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
	  if (showAdditionalAnimation < 1) {
		_update_timer = true;
    }
    else {
      StartCoroutine(ShowAddtitionalTime());
    }
	}
	
  private IEnumerator ShowAddtitionalTime() {
    int end = _c;
    int start = _c - showAdditionalAnimation;
    showAdditionalAnimation = 0;

    DrawTime(start);
	  yield return new WaitForEndOfFrame();

    int speed = 5;
	  while (start < end){
	    yield return new WaitForSeconds(0.01f);
	    start += Mathf.RoundToInt(speed * Time.deltaTime) + 1;
	    DrawTime(start);
	  }

    DrawTime(end);
    _update_timer = true;
	}
	
	public void Show() {
	  NGUITools.SetActive(gameObject, true);
	}
}
