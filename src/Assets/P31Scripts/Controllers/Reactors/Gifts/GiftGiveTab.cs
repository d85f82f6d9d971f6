/*
 * After the first frame ends, sets each listed sprite to its pixel-perfect size and then shrinks
 * it to 70 percent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftGiveTab : MonoBehaviour {

	public UISprite[] sprites;
	
	void Start () {
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		yield return new WaitForEndOfFrame();
		
		for(int i=0; i<sprites.Length; i++) {
			sprites[i].MakePixelPerfect();
			sprites[i].transform.localScale *= 0.7f;
		}
		
	}
	
}
