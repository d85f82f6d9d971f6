using UnityEngine;

// This class is added onto the game current points multiplier, shown onto the screen beside the level time
public class PointsMultiplier : MonoBehaviour {
  
  public GameObject l0_txt;
  private UILabel _l0_txt;
	private void Start() {
		_l0_txt = l0_txt.GetComponent<UILabel>();
		_l0_txt.text = "x1";
	}
	
	private void Update() {
	}
	
	public void UpdateMe(float multiplier, float serie) {
    if (serie > AppConfig.Instance.STREAK_MULTIPLIER_BORDER) {
      _l0_txt.text = "x" + (multiplier * 10);
    }
		else if (serie > 1) {
			_l0_txt.text = "x" + (multiplier * (AppConfig.Instance.POINTS_COEFFICIENT + (serie - 2) * AppConfig.Instance.POINTS_STEP));
		}
		else {
			_l0_txt.text = "x" + multiplier;
		}
	}
	
	public void Reset() {
	  _l0_txt.text = "x1";
	}
}
