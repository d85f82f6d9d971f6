/*
 * Shows the player's cash in a label and refreshes it on every PlayerModel DataUpdate while the
 * object is enabled.
 */
using UnityEngine;

public class CashIcon : MonoBehaviour {

	public UILabel label;
	
	void OnEnable () {
		// Subscribe first and then draw once, so the label is right even if no update arrives
		// after enabling.
		PlayerModel.Instance.DataUpdate += UpdateCash;
		UpdateCash ();
	}
	
	public void UpdateCash()
	{
		label.text = PlayerModel.Instance.player.cash.ToString();
	}
	
	void OnDisable()
	{
		// Unsubscribing here stops a disabled icon from being updated by the model.
		PlayerModel.Instance.DataUpdate -= UpdateCash;
	}
}
