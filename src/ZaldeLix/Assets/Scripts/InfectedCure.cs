using UnityEngine;

// Root of the "cure_infected_cont_pf" prefab: the cure that flies (its TweenPosition, set by TableWithCards.CureInfected) from the
// clicked card to card_to_cure; TableWithCards.OnFinishedCureInfected then puts an InfectedCureAnim there and destroys this.
public class InfectedCure : MonoBehaviour {

	public Card card_to_cure;
	public GameObject infected_cure_pf;
}
