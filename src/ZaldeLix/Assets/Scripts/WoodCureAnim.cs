using UnityEngine;

// Root of the "cure_wood_pf" prefab (TableWithCards.CureAllWood): plays the wood breaking once over the table, then destroys
// itself; the cards drop their wood after the same time (Card.CureAllWood).
public class WoodCureAnim : MonoBehaviour {

	public UISpriteAnimation anim;

	void Start(){
		anim.Reset(0);
	}

	void Update(){
		if(!anim.isPlaying){
			Destroy(gameObject);
		}
	}
}
