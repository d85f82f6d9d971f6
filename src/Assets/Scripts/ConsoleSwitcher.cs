/*
 * Moves the console toggle to a screen-based position after the first frame and switches the
 * Console component on the UI root on a double-click. The choice is saved in PlayerPrefs under
 * "console".
 */
using UnityEngine;
using System.Collections;

public class ConsoleSwitcher : MonoBehaviour {

	void Start() {
		StartCoroutine(Init());
	}
	
	IEnumerator Init(){
		yield return new WaitForEndOfFrame();
		// Waiting for the end of the frame lets screen size settle, and then with a width of 960
		// and a pixelSize of 1 x becomes 480 and y is mirrored below.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, - Screen.height * 0.5f * AppConfig.Instance.pixelSize, -10);
	}
	
	void OnDoubleClick() {
		GameObject go = GameObject.Find("UI Root (2D)");
		Console console = go.GetComponent<Console>();
		// A missing key counts as off, so the first double-click turns the console on.
		if (PlayerPrefs.HasKey("console") && PlayerPrefs.GetInt("console") == 1){
			console.enabled = false;
			PlayerPrefs.SetInt("console", 0);
		}
		else{
			console.enabled = true;
			PlayerPrefs.SetInt("console", 1);
			AppConfig.Instance.timeConsoleEnabled = true;
		}
	}
}
