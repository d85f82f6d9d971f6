using UnityEngine;
using System.Collections.Generic;

// Root of the "cure_ice_cont_pf" prefab: the ice cure that grows over the table (its TweenScale, set by TableWithCards.CureIce);
// TableWithCards.OnFinishedCureIce then hands final_cure and ice_cards to an IceCureAnim and destroys this.
public class IceCure : MonoBehaviour {

	public bool final_cure;
	public List<Card> ice_cards = new List<Card>();
	public UISprite ice_cure_pf;
}
