/*
 * Shows a points counter that starts at "0" and is updated through SetPoints. On iPhone, the icon
 * is moved 2 units left and up after the first frame ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointsIngame : MonoBehaviour
{
	public UILabel number;
	
	public UISprite icon;
	
	// Use this for initialization
	void Start ()
	{
		number.text = "0";

		StartCoroutine(Init());	
	}

	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			icon.transform.localPosition +=  new Vector3(-2,2,0);
		}
	}

	public void SetPoints(string num)
	{
		number.text = num;
	}
}
