using UnityEngine;

// Root of the "cure_wax_anim_cont_pf" prefab: drops onto the wax card (its TweenPosition, set by TableWithCards.CureWax, whose
// OnFinishedCureWax cures card_to_cure), then plays its melting animation once and destroys itself.
public class WaxCureAnim : MonoBehaviour {

	public Card card_to_cure;
	public UISpriteAnimation anim;

	private bool _started = false;

	void Start(){
		anim.enabled = false;
	}

	void Update(){
		TweenPosition tp = GetComponent<TweenPosition>();
		if(tp != null && tp.enabled){
			return;
		}
		if(!_started){
			_started = true;
			anim.enabled = true;
			anim.Reset(0);
		}
		else if(!anim.isPlaying){
			Destroy(gameObject);
		}
	}
}
