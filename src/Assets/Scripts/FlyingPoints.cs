using UnityEngine;

// Root of the "flying_points_pf" prefab (Deck.IBAddRemoveCards): a label such as "+3" that flies to the deck.
public class FlyingPoints : MonoBehaviour {

	public UILabel label;

	/// <summary>
	/// The text is shown as given, so the caller builds sign and number.
	/// </summary>
	public void DressMe(string text){
		label.text = text;
	}
}
