/*
 * Manages six task icons and their hints by task id, in the order goal, cards deck, time, cards
 * table, streak, no joker. Init waits two frames and then builds the lists, so every other method
 * depends on it having run. It stacks the level's active tasks in a column, sets their labels and
 * hint texts, wires icon clicks to ShowHint, and hides the unused icons. task_progress holds the
 * state of each task: 0 done or unused, 1 pending, 2 failed. TaskCompleted raises TasksCompletedEv
 * only when every entry is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Attatched to tasks icon manager, responsible for the tasks icons actions
public class TaskInfo : MonoBehaviour {
  public GameObject hint_1;
  public GameObject hint_2;
  public GameObject hint_3;
  public GameObject hint_4;
  public GameObject hint_5;
  public GameObject hint_6;
  public GameObject task_goal;
  public GameObject task_cards_deck;
  public GameObject task_time;
  public GameObject task_cards_table;
  public GameObject task_streak;
  public GameObject task_no_joker;
  public GameObject hints_container_go;
  
  public delegate void SendInfo();
  public event SendInfo TasksCompletedEv;
  /// <summary>
  /// Indexed by task id: 0 means done or unused, 1 pending, 2 failed.
  /// </summary>
  public List<int> task_progress;
  
  private List<GameObject> _task_icons;
  private List<GameObject> _task_hints;
  
  public void Init() {                    // Initiate the manager
    StartCoroutine(InitIE());
  }
  
  private IEnumerator InitIE() {
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    // Six zeros, so each task counts as unused until the level lists it.
    task_progress = new List<int>(new int[6]);
    _task_icons = new List<GameObject>(new GameObject[]{
      task_goal, 
      task_cards_deck, 
      task_time, 
      task_cards_table, 
      task_streak, 
      task_no_joker});
    
    _task_hints = new List<GameObject>(new GameObject[]{
      hint_1, 
      hint_2, 
      hint_3, 
      hint_4, 
      hint_5, 
      hint_6});
    
    Vector3 pos = new Vector3();
    TaskIcon ti = null;
    // All hints are first parked far to the left; only the active tasks' hints are moved into
    // place below.
    for (int i = 0; i < 6; i++) {
      _task_hints[i].transform.localPosition = new Vector3(-1800 * AppConfig.Instance.dialogsMulty, 0, 0);
    }
    // i is the display row and id is the task slot. For example, the second active task (i = 1)
    // sits at y = -95 * dialogsMulty, and its hint sits 180 units to the left.
    for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {          // Setup the active tasks icons
      task_progress[LevelModel.Instance.level.tasks[i]] = 1;
      int id = LevelModel.Instance.level.tasks[i];
      ti = _task_icons[id].GetComponent<TaskIcon>();
      ti.Normal();
      ti.LabelValue(string.Empty + LevelModel.Instance.level.tasks_values[i]);
      // The icon stays hidden until ShowIcons, which restores the label value stored here.
      ti.HideIcon();
      _task_icons[id].transform.localPosition = new Vector3(0, -i * 95 * AppConfig.Instance.dialogsMulty, 0);
      _task_hints[id].transform.localPosition = new Vector3(-180 * AppConfig.Instance.dialogsMulty, -i * 95 * AppConfig.Instance.dialogsMulty, 0);
      
      string[] task_hint_arg = new string[]{LevelModel.Instance.level.tasks_values[i].ToString()};
      // The hint text comes from the key "task_" plus the id, with the task's value as its
      // argument.
      string task_hint_label = TextUtil.Instance.GetText("task_" + LevelModel.Instance.level.tasks[i], task_hint_arg);
      TaskHint task_hint = _task_hints[id].GetComponent<TaskHint>();
      task_hint.SetLabel(task_hint_label);
      pos.y += 90 * AppConfig.Instance.dialogsMulty;
      ClickSender cs = ti.GetComponent<ClickSender>();
      // Stores the slot id on the click event so ShowHint knows which hint to slide in.
      cs.click_sender_event.id_int = id;
      cs.MouseClick += ShowHint;
    }
	  pos.y *= 0.5f;
	  for (int i = 0; i < task_progress.Count; i++) {            // Hide the unused tasks
	    if (task_progress[i] == 0) {
	        NGUITools.SetActive(_task_icons[i], false);
	    }
    }
    
	  // Tasks 1, 2 and 5 start as done: they turn green with a sound if active and are set to 0.
	  // If the level has no other tasks, TasksCompletedEv fires right here.
	  TaskCompleted(1);
	  TaskCompleted(2);
	  TaskCompleted(5);
	  
    UIPanel clip_panel = hints_container_go.GetComponent<UIPanel>();
    Vector4 clip_range = clip_panel.clipRange;
    // All four clip components, centre and size, are scaled by dialogsMulty.
    clip_range *= AppConfig.Instance.dialogsMulty;
    clip_panel.clipRange = clip_range;
  }
  private void PrepareForStartAnimation() {
  
  }
  
  public void StartAnimation() {
  }
  
  
  
  public void ShowIcons() {		//Used, when level starts to show up the active tasks icons
    TaskIcon ti;
    for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++) {
      int id = LevelModel.Instance.level.tasks[i];
      ti = _task_icons[id].GetComponent<TaskIcon>();
      ti.ShowIcon();
    }
  }
  
  /// <summary>
  /// Needs an object named "Game". The tutorial is removed on click, every other hint is untweened,
  /// and the clicked one is tweened, so at most one hint slides in.
  /// </summary>
  public void ShowHint(ClickSenderEvent cse) {
    GameObject game_go = GameObject.Find("Game");
    Game game_script = game_go.GetComponent<Game>();
    if (game_script.taskClickTutorial != null) {
      Destroy(game_script.taskClickTutorial);
    }
    for (int i = 0; i < _task_hints.Count; i++) {
      if (i != cse.id_int) {
        TaskHint th = _task_hints[i].GetComponent<TaskHint>();
        th.UntweenMe();
      }
    }
    TaskHint task_hint = _task_hints[cse.id_int].GetComponent<TaskHint>();
    task_hint.TweenMe();
  }
  
  
  
  
  
  public bool TaskCompleted(int task_id) {				// Make this task icon green, check if all tasks are completed, if yes => closes the deck
    // The green sign and sound play only on the change from a nonzero state. Repeated calls stay
    // silent but repeat the all-done check and can raise the event again.
    if (task_progress[task_id] != 0) {
		  TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
		  ti.Completed();
		  GameObject pop_ups_controller_go = GameObject.Find("Pop Ups Controller");
		  PopUpsControllerGame pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		  if (pop_ups_controller.Audio_Source) {
			  pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("task-complete"));
		  }
    }
    task_progress[task_id] = 0;
    bool all_done = true;				// Check if all tasks are completed
    for (int i = 0; i < task_progress.Count; i++) {
      if (task_progress[i] != 0) {
        all_done = false;
      }
    }
    if (all_done && TasksCompletedEv != null) {
    	TasksCompletedEv();					// If all done => closes the deck
    }
    return all_done;
  }
  
  
  public void TaskFailed(int task_id) {			// Make task icon red
    // A failed task keeps the value 2, which blocks all_done until ResetTask sets it back to 1.
    if (task_progress[task_id] != 2) {
      TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
      ti.Failed();
    }
    task_progress[task_id] = 2;
  
  }
  public void ResetTask(int task_id) {			// Used, when we need to reset o task (for example, to count cards added to deck, not cards single cards collected)
    if (task_progress[task_id] != 1) {
      TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
      ti.Normal();
    }
    task_progress[task_id] = 1;
  }
  /// <summary>
  /// Only the label changes, and it is stored so a later ShowIcon shows it too.
  /// </summary>
  public void UpdateDescription(int task_id, string description) {   // Update the labels
    TaskIcon ti = _task_icons[task_id].GetComponent<TaskIcon>();
    ti.LabelValue(description);
  }
}
