using UnityEngine;
using System.Collections.Generic;

// Root of the "cure_sand_anim_cont_pf" prefab: plays the sand clearing once, then cures every card in sand_cards, tells the HUD's
// cure buttons and destroys itself.
public class SandCureAnim : MonoBehaviour {

	public List<Card> sand_cards = new List<Card>();
	public UISprite sprite;

	private UISpriteAnimation _anim;

	void Start(){
		_anim = sprite.GetComponent<UISpriteAnimation>();
		_anim.Reset(0);
	}

	void Update(){
		if(!_anim.isPlaying){
			for(int i = 0; i < sand_cards.Count; ++i){
				sand_cards[i].CureSand();
			}
			FindObjectOfType<HUDGame>().CheckCureBoostersActual();
			Destroy(gameObject);
		}
	}
}
