/*
 * Shows how many gifts are pending on a label. It registers itself with AppConfig on start and
 * re-reads the count every three seconds in a coroutine that runs as long as the component does.
 */
using UnityEngine;
using System.Collections;
 
public class GiftsButtonManager : MonoBehaviour {
	
	public UILabel counter;
	
	public void SetCount(){
		if(PlayerModel.Instance.gifts_pending != null && PlayerModel.Instance.gifts_pending.Count > 0){
			counter.text = PlayerModel.Instance.gifts_pending.Count.ToString();
			counter.MakePixelPerfect();
			// Runs after MakePixelPerfect, so the 1.2x enlargement applies to the pixel-perfect
			// size.
			counter.transform.localScale *= 1.2f;
			counter.enabled = true;
		} else {
			counter.enabled = false;
		}
	}
	void Start () {
		AppConfig.Instance.giftsButton = this;
		counter.transform.localPosition = new Vector3(29 * AppConfig.Instance.dialogsMulty, -37 * AppConfig.Instance.dialogsMulty, -5);
		SetCount();
		StartCoroutine(UpdateGiftsCount());
	}
	
	IEnumerator UpdateGiftsCount(){
		while(true){
			yield return new WaitForSeconds(3f);
			SetCount();
		}
	}
}
