/*
 * Holds a treasure's id and its star, coin and cash amounts.
 */
using UnityEngine;

public class TreasureVO
{
	public int id;
	public int stars;
	public int coins;
	public int cash;
}
