/*
 * Shows or hides a gate object and can add a tutorial arrow above it. The arrow is created once,
 * after a one-second delay, and is reused on later calls because it is kept in createdArrow.
 */
using UnityEngine;
using System.Collections;

public class Gate : MonoBehaviour {
	
	public GameObject gate;
	public GameObject arrow_go;
	int _move;
	GameObject createdArrow;
	
	public void ShowTutorial()
	{
		StartCoroutine (ShowTutorialDo());
	}
	
	IEnumerator ShowTutorialDo()
	{
		yield return new WaitForSeconds (1); //ждем 1 секунду
		// The null check keeps repeated ShowTutorial calls from stacking arrows.
		if (createdArrow == null)
		{
			yield return new WaitForEndOfFrame();
			createdArrow = NGUITools.AddChild(gameObject, arrow_go);
			createdArrow.transform.localPosition= new Vector3(0, 100 * AppConfig.Instance.dialogsMulty, 0);
			TutorialView tutorialView = createdArrow.GetComponent<TutorialView>();
			tutorialView.DressMe(TextUtil.Instance.GetText("Tutorial.Text.Touch"), -1, gameObject,gameObject);
			NGUITools.SetActive(createdArrow, true);
			yield return new WaitForEndOfFrame();
			// The arrow is nudged by (10, 20) scaled by the dialog multiplier one frame after it
			// is activated.
			createdArrow.transform.localPosition += new Vector3(10, 20, 0) * AppConfig.Instance.dialogsMulty;
		}
	}
	
	public void Lock()
	{
		// Deactivating the object also stops a pending ShowTutorialDo coroutine on it.
		NGUITools.SetActive(gameObject, false);
	}
	
	public void Unlock()
	{
		NGUITools.SetActive(gameObject, true);
	}
}
