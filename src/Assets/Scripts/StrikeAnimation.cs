using UnityEngine;

// The streak flame on the series counter (SeriesCounter.strike_animation): its sprite is shown while the component is enabled
// and pulses faster as power (the current streak) grows.
public class StrikeAnimation : MonoBehaviour {

	public UISprite sprite;
	public int power;

	private float _time;

	//sprite may not be set yet when the component is added
	void OnEnable(){
		if(sprite == null){
			return;
		}
		_time = 0;
		NGUITools.SetActive(sprite.gameObject, true);
	}

	void OnDisable(){
		if(sprite == null){
			return;
		}
		sprite.alpha = 1f;
		NGUITools.SetActive(sprite.gameObject, false);
	}

	void Update(){
		_time += Time.deltaTime;
		sprite.alpha = 0.6f + 0.4f * Mathf.Abs(Mathf.Sin(_time * (2f + power * 0.25f)));
	}
}
