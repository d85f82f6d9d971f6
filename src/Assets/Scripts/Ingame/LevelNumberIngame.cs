/*
 * Shows the current level number and shrinks its background by 10% once the first frame has ended.
 */
using UnityEngine;
using System.Collections;

public class LevelNumberIngame : MonoBehaviour
{
	public UILabel number;	
	public UISprite background;	
	
	void Start()
	{
		number.text = LevelModel.Instance.level.number.ToString();
		StartCoroutine(Init());
	}
	
	IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		background.transform.localScale *= 0.9f;
	}
}
