using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Attached to task icon prefab, responsible for single task icon effects
public class TaskIcon : MonoBehaviour {
  public GameObject task_symbol;
  public GameObject completed_sign;
  public GameObject failed_sign;
  public GameObject label_txt;
  private string _label;
  
  void Start() {
    StartCoroutine(Init());
  }
  
  private IEnumerator Init() {
    while (AppConfig.Instance.screenHeight == 0f || !AppConfig.Instance.fontsAreReady) {yield return new WaitForEndOfFrame();}
  }
    
  /// <summary>
  /// _label is kept so ShowIcon can restore the text.
  /// </summary>
  public void HideIcon() {              // Hides icon when it's not used actually
    NGUITools.SetActive(task_symbol, false);
    if (label_txt != null) {
      UILabel label = label_txt.GetComponent<UILabel>();
      label.text = string.Empty;
    }
    
  }
    
  public void ShowIcon() {            // Used when task is used actually
    NGUITools.SetActive(task_symbol, true);
    if (label_txt != null) {
      UILabel label = label_txt.GetComponent<UILabel>();
      label.text = _label;
    }
  }
    
  /// <summary>
  /// The completed and failed signs are never shown together. Normal hides both.
  /// </summary>
  public void Completed() {                     // Make it green
    NGUITools.SetActive(completed_sign, true);
    NGUITools.SetActive(failed_sign, false);
  }
  public void Failed() {                        // Make it red
    NGUITools.SetActive(completed_sign, false);
    NGUITools.SetActive(failed_sign, true);
  }
  public void Normal() {                        // Normal yellow state
    NGUITools.SetActive(completed_sign, false);
    NGUITools.SetActive(failed_sign, false);
  }
  /// <summary>
  /// Without label_txt nothing is stored, so ShowIcon has no text to restore.
  /// </summary>
  public void LabelValue(string s) {            // Transfer parameters to label

    if (label_txt != null) {
      UILabel label = label_txt.GetComponent<UILabel>();
      label.text = s;
      _label = s;
    }
    
  }
}
