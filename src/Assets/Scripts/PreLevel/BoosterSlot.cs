/*
 * Displays one pre-level booster slot: its icon, a quantity, and a locked or unlocked background.
 * GetSpriteName maps a booster constant to an atlas sprite name, with a mobile variant when
 * tablet_mode is off.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterSlot : MonoBehaviour
{

	public UISprite boosterIcon; 
	public UISprite lockedSprite; 
	public UISprite backgroundSprite; 
	public UILabel quantity;
	
	public bool tablet_mode;
	
	Dictionary<string, GameObject> _boosters;
	void Init(){	//init boosters		
	}
	
	public void ShowBooster(string booster_name)
	{		
		boosterIcon.enabled = true;
		boosterIcon.spriteName = GetSpriteName(booster_name);
		boosterIcon.MakePixelPerfect();
	}
	
	/// <summary>
	/// Builds "pre_level_" plus a suffix, so BOOST_WILD_CARD on a phone gives
	/// "pre_level_wild_mobile". Several boosters share the joker or add-cards art, and an unmatched
	/// name keeps only the prefix.
	/// </summary>
	string GetSpriteName(string booster_name){
		string booster_part = "pre_level_";
		
		if(booster_name == AppConfig.BOOST_EXTRA_CARDS)
		{
			booster_part = booster_part + "add_5_cards";
		}
		if(booster_name == AppConfig.BOOST_EXTRA_JOKER)
		{
			booster_part = booster_part + "joker";
		}
		if(booster_name == AppConfig.BOOST_SAVE_CARD)
		{
			booster_part = booster_part + "save_card";
		}
		if(booster_name == AppConfig.BOOST_WILD_CARD)
		{
			booster_part = booster_part + "wild";
		}
		if(booster_name == AppConfig.BOOST_EXTRA_TIME)
		{
			booster_part = booster_part + "time_15";
		}
		if(booster_name == AppConfig.BOOST_START_WITH_JOKER)
		{
			booster_part = booster_part + "joker";
		}
		
		if(booster_name == AppConfig.BOOST_UNLOCK_ALL_SLOTES)
		{
			booster_part = booster_part + "unlock_slotes";
		}
		
		if(booster_name == AppConfig.BOOST_ADD_JOKERS)
		{
			booster_part = booster_part + "joker";
		}
		
		if(booster_name == AppConfig.BOOST_ADD_CARDS_AND_JOKERS)
		{
			booster_part = booster_part + "add_5_cards";
		}
		
		
		if(!tablet_mode)
		{
			booster_part = booster_part + "_mobile";
		}
		
		return booster_part;
	}
	
	public void ShowQuantity(int quant)
	{
		quantity.text = "x"+ quant.ToString();
	}
	
	/// <summary>
	/// Hides the icon and clears the quantity, but leaves the background as it is.
	/// </summary>
	public void HideBooster()
	{
		boosterIcon.enabled = false;
		quantity.text = string.Empty;
	}
	
	/// <summary>
	/// Lock switches to the disabled background at half alpha and clears the quantity, while Unlock
	/// restores the background only, so the quantity must be shown again.
	/// </summary>
	public void Lock(){
		backgroundSprite.spriteName = "selected_booster_bg_disabled";
		backgroundSprite.alpha = 0.5f;
		quantity.text = string.Empty;
	}
	
	public void Unlock(){
		backgroundSprite.spriteName = "selected_booster_bg";
		backgroundSprite.alpha = 1f;
	}
}
