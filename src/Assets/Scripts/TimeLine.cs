/*
 * Places a horizontal line across the screen, with holders 20 * dialogsMulty in from each edge,
 * sized one frame after Start. BuildMe derives a vertical step from the row count and the level's
 * timeline count and places the line at top_y plus one step. Each MoveMe call then lowers it by
 * one step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeLine : MonoBehaviour {
  public UISprite line;
  public UISprite leftHolder;
  public UISprite rightHolder;
  
	void Start() {
    StartCoroutine(InitInOneFrame());
	}

  private IEnumerator InitInOneFrame() {
    yield return new WaitForEndOfFrame();

    line.MakePixelPerfect();
    Vector3 scale = line.transform.localScale;
    scale.x = Screen.width - 20 * AppConfig.Instance.dialogsMulty;
    scale.y *= AppConfig.Instance.dialogsMulty;
    line.transform.localScale = scale;
    float gap = - Screen.width * 0.5f + 20 * AppConfig.Instance.dialogsMulty;
    leftHolder.transform.localPosition = new Vector3(gap, 0, 0);
    gap = Screen.width * 0.5f - 20 * AppConfig.Instance.dialogsMulty;
    rightHolder.transform.localPosition = new Vector3(gap, 0, 0);
  }
  private int _number_of_timelines;
	private int _line_counter;
  private float _y_step;
  public void BuildMe(int max_line_cards, float top_y) {
    _number_of_timelines = LevelModel.Instance.level.timelines;
    _line_counter = 1;
    // With 8 cards per line and 3 timelines, the step is 8 / 4 = 2 rows of ROW_DISTANCE, scaled by
    // dialogsMulty.
    _y_step = ((float)max_line_cards / (_number_of_timelines + 1)) * AppConfig.Instance.ROW_DISTANCE * AppConfig.Instance.dialogsMulty;
    Vector3 new_pos = gameObject.transform.localPosition;
    new_pos.y = _y_step + top_y;
    new_pos.x = 0;
    this.transform.localPosition = new_pos;
    
  }
  public void MoveMe() {
   	Vector3 new_pos = gameObject.transform.localPosition;
    new_pos.y -= _y_step;
    gameObject.transform.localPosition = new_pos;
  }
	
}
