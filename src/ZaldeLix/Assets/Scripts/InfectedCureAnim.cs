using UnityEngine;
using System.Collections.Generic;

// Root of the "cure_infected_anim_cont_pf" prefab: plays the moss cure once, then cures card_to_cure (one card) or every card in
// infected_cards (TableWithCards.CureAllInfected), and destroys itself.
public class InfectedCureAnim : MonoBehaviour {

	public Card card_to_cure;
	public List<Card> infected_cards = new List<Card>();
	public UISprite sprite;

	private UISpriteAnimation _anim;

	void Start(){
		_anim = sprite.GetComponent<UISpriteAnimation>();
		_anim.Reset(0);
	}

	void Update(){
		if(!_anim.isPlaying){
			if(card_to_cure != null){
				card_to_cure.CureInfected();
			}
			for(int i = 0; i < infected_cards.Count; ++i){
				infected_cards[i].CureInfected();
			}
			Destroy(gameObject);
		}
	}
}
