/*
 * Holds a sprite reference plus a private counter, flag and step value; it defines no methods.
 */
using UnityEngine;

public class ViewFinderManager : MonoBehaviour
{
	public UISprite sprite;
	
	int shakeCounter = 0;
	
	bool isBlack = false;
	
	float delta = -0.003f;
}
