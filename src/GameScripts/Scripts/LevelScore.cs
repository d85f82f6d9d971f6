/*
 * Shows the level score in a label, starting at "0" and replaced by each UpdateScore string.
 */
using UnityEngine;

public class LevelScore : MonoBehaviour
{
  public GameObject score_txt;
  private UILabel _score_txt;

  private void Start()
  {
    this._score_txt = this.score_txt.GetComponent<UILabel>();
    this._score_txt.text = "0";
  }

  private void Update()
  {
  }

  public void UpdateScore(string s)
  {
    this._score_txt.text = s;
  }
}
