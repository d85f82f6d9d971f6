using UnityEngine;

public class LevelScore : MonoBehaviour
{
  public GameObject l0_txt;
  private UILabel _l0_txt;

  private void Start()
  {
    this._l0_txt = this.l0_txt.GetComponent<UILabel>();
    this._l0_txt.text = "0";
  }

  private void Update()
  {
  }

  public void UpdateScore(string s)
  {
    this._l0_txt.text = s;
  }
}
