using UnityEngine;

// LevelScene: how many of a helper are left (jokers, HUD boosters), shown as "xN".
public class QuantityField : MonoBehaviour
{
	public UILabel label;

	public void ShowQuantity(int quantity)
	{
		label.text = "x" + quantity.ToString();
	}
}
