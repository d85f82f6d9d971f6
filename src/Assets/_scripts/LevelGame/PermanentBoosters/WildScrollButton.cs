/*
 * After two frames end, sets the background sprite to its pixel-perfect size, then one frame later
 * doubles that scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WildScrollButton : MonoBehaviour
{
	public UISprite background;
	
	void Start()
	{		
		StartCoroutine(InitSize());
	}
	
	private IEnumerator InitSize()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		background.MakePixelPerfect();
		yield return new WaitForEndOfFrame();
		
		background.transform.localScale *= 2;
	}
}
