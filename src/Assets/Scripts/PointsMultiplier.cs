using UnityEngine;

// This class is added onto the game current points multiplier, shown onto the screen beside the level time
public class PointsMultiplier : MonoBehaviour {
  
  public GameObject multiplier_txt;
  private UILabel _multiplier_txt;
	private void Start() {
		_multiplier_txt = multiplier_txt.GetComponent<UILabel>();
		_multiplier_txt.text = "x1";
	}
	
	private void Update() {
	}
	
	/// <summary>
	/// Changes only the label. Above STREAK_MULTIPLIER_BORDER it shows ten times the multiplier.
	/// From streak 2 it shows multiplier * (POINTS_COEFFICIENT + (streak - 2) * POINTS_STEP). At
	/// streak 2 that is multiplier * POINTS_COEFFICIENT.
	/// </summary>
	public void UpdateMe(float multiplier, float streak) {
    if (streak > AppConfig.Instance.STREAK_MULTIPLIER_BORDER) {
      _multiplier_txt.text = "x" + (multiplier * 10);
    }
		else if (streak > 1) {
			_multiplier_txt.text = "x" + (multiplier * (AppConfig.Instance.POINTS_COEFFICIENT + (streak - 2) * AppConfig.Instance.POINTS_STEP));
		}
		else {
			_multiplier_txt.text = "x" + multiplier;
		}
	}
	
	public void Reset() {
	  _multiplier_txt.text = "x1";
	}
}
