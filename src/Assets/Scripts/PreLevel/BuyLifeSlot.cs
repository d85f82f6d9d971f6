/*
 * Life purchase slot: DressMe fills its labels at full alpha, and Disable turns off its collider
 * and dims everything to half alpha.
 */
using UnityEngine;
 
public class BuyLifeSlot : MonoBehaviour
{
	public GameObject info;
	public GameObject price;
	public UISprite background;
	public UISprite icon;
	
	UILabel _info;
	UILabel _price;
		
	void Start(){
		_info = info.GetComponent<UILabel>();
		_price = price.GetComponent<UILabel>();		
	}
			
	public void DressMe(string info_s, string price_s)
	{
		// Calling Start here caches the labels, so DressMe works even before Unity has run Start.
		Start();
		_info.text = info_s;
		_price.text = price_s;
		icon.alpha = 1f;
		background.alpha = 1f;
		_info.alpha = 1f;
		_price.alpha = 1f;
	}
	
	public void Disable()
	{
		GetComponent<BoxCollider>().enabled = false;
		icon.alpha = 0.5f;
		background.alpha = 0.5f;
		_info.alpha = 0.5f;
		_price.alpha = 0.5f;
	}
	
	public bool isEnabled
	{
		get{
			return GetComponent<BoxCollider>().enabled;
		}
	}
}
