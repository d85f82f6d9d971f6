using UnityEngine;
using System.Collections.Generic;

// Root of the "cure_ice_anim_cont_pf" prefab: plays the ice breaking once, then frees one frozen card of ice_cards (the first one
// still frozen and in play), or all of them on the final cure, tells the HUD's cure buttons and destroys itself.
public class IceCureAnim : MonoBehaviour {

	public bool final_cure;
	public List<Card> ice_cards = new List<Card>();
	public UISpriteAnimation anim;

	void Start(){
		anim.Reset(0);
	}

	void Update(){
		if(!anim.isPlaying){
			for(int i = 0; i < ice_cards.Count; ++i){
				Card c = ice_cards[i];
				if(final_cure){
					c.CureIce("all", false);
				}
				else if(c.IsFrozen() && !c.killed){
					c.CureIce("ice", true);
					break;
				}
			}
			FindObjectOfType<HUDGame>().CheckCureBoostersActual();
			Destroy(gameObject);
		}
	}
}
