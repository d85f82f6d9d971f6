using UnityEngine;
using System.Collections.Generic;

// Root of the "cure_sand_cont_pf" prefab: the sand cure that grows over the table (TweenScale and TweenPosition set by
// TableWithCards.CureSand); TableWithCards.OnFinishedCureSand then hands sand_cards to a SandCureAnim and destroys this.
public class SandCure : MonoBehaviour {

	public List<Card> sand_cards = new List<Card>();
	public GameObject sand_cure_pf;
}
