/*
 * Drives one pre-level booster button by picking its icon from item_name, switching between owned
 * and buyable looks, and showing quantity. A long press reported by the ClickSender on the same
 * object opens a price tip, and a later "up" action closes it. In tablet mode the parts can be
 * dimmed.
 */
using UnityEngine;

public class BoosterSelector : MonoBehaviour
{
	public GameObject tip_pf;
	public GameObject bg;
	public UISprite booster_icon;
	public UISprite coin_icon;
	public UILabel label;
	public UISprite selected_bg;
	public UISprite box_bg;
	public GameObject qty_txt_go;
	public UISprite booster_plus_2;
	
	[HideInInspector]
	public string item_name;
	[HideInInspector]
	public bool already_owned;
	[HideInInspector]
	public bool tablet_mode;
	
	GameObject _tip_go;
	
	
	void Start()
	{
		// A ClickSender must be on the same object, because it supplies the hold events.
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.MouseHold += OnMouseHold;
	}
	
	//Update Booster Buttons!!!!!!
	public void Init()
	{
		NGUITools.SetActive(gameObject, true);
		
		// The owned and buyable toggles only run when selected_bg is assigned.
		if(already_owned)
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = true;
				if(box_bg != null)
				{
					box_bg.enabled = false;
				}
				coin_icon.enabled = false;
				label.enabled = false;
			}
		}
		else
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = false;
				if(box_bg != null)
				{
					box_bg.enabled = true;
				}
				coin_icon.enabled = true;
				label.enabled = true;
			}
		}
		
		if(item_name == AppConfig.BOOST_EXTRA_CARDS)
		{
			booster_icon.spriteName = "pre_level_add_5_cards";
		}
		if(item_name == AppConfig.BOOST_SAVE_CARD)
		{
			booster_icon.spriteName = "pre_level_save_card";
		}
		if(item_name == AppConfig.BOOST_EXTRA_JOKER)
		{
			booster_icon.spriteName = "pre_level_joker";
		}
		if(item_name == AppConfig.BOOST_WILD_CARD)
		{
			booster_icon.spriteName = "pre_level_wild";
		}
		if(item_name == AppConfig.BOOST_EXTRA_TIME)
		{
			booster_icon.spriteName = "pre_level_time_15";
		}
		// The "+2" badge is hidden first and shown again only for BOOST_ADD_JOKERS, which needs
		// booster_plus_2 assigned.
		if(booster_plus_2 != null)
		{
			booster_plus_2.enabled = false;
		}
		
		if(item_name == AppConfig.BOOST_START_WITH_JOKER)
		{
			booster_icon.spriteName = "pre_level_joker";
		}
		
		if(item_name == AppConfig.BOOST_UNLOCK_ALL_SLOTES)
		{
			booster_icon.spriteName = "pre_level_unlock_slotes";
		}
		
		if(item_name == AppConfig.BOOST_ADD_JOKERS)
		{
			booster_icon.spriteName = "pre_level_joker";
			booster_plus_2.enabled = true;
		}
		
		if(item_name == AppConfig.BOOST_ADD_CARDS_AND_JOKERS)
		{
			booster_icon.spriteName = "pre_level_add_5_cards";
		}
		
		
		if(!tablet_mode)
		{
			// On phones the suffix selects the mobile art, for example "pre_level_joker" becomes
			// "pre_level_joker_mobile".
			booster_icon.spriteName = booster_icon.spriteName + "_mobile";
		}

		booster_icon.MakePixelPerfect();
		UILabel quantity_label = qty_txt_go.GetComponent<UILabel>();
		quantity_label.text = string.Empty;
	}
	
	public void InitForTutorial()
	{
		if(label != null) 
		{
			label.text = "0";
		}
	}
	
	void OnMouseHold(ClickSenderEvent cse)
	{
		// The first hold builds the tip, and later holds only close it when the event's action is
		// "up".
		if(_tip_go == null)
		{
			_tip_go = NGUITools.AddChild(this.gameObject, tip_pf);
			
			TipPrice tip = _tip_go.GetComponent<TipPrice>();
			// The key must exist in items_library, or the dictionary lookup throws.
			ItemVO item = AppModel.Instance.items_library[item_name];
		
			// Title and description are looked up with the keys "booster_" and "info_" followed by
			// the item name.
			string title = TextUtil.Instance.GetText("booster_" + item.name);
			string price_txt = string.Empty + item.price;
			string description = TextUtil.Instance.GetText("info_" + item.name);

			// The tip is placed 70 units above the button.
			tip.DressMe(title, price_txt, description, new Vector3(0, 70, 0));
			tip.ShowIcon("coin");
			
		}
		else if(cse.action == "up") 
		{
			HideTip();
		}
	}
	
	void HideTip()
	{
		Destroy(_tip_go);
		_tip_go = null;
	}
	
	public void SetQty(int qty)
	{
		UILabel quantity_label = qty_txt_go.GetComponent<UILabel>();
		// A quantity of 3 shows as "x3".
		quantity_label.text = "x" + qty;
	}
	
	public void GrayBoosterSprites(bool gray)
	{
		// Dimming applies only in tablet mode: gray sets alpha to 0.5, otherwise 1.
		if(tablet_mode)
		{
			float alpha = 1.0f;
			if(gray){alpha = 0.5f;}
			
			if(bg != null)
			{
				bg.GetComponent<UISprite>().alpha = alpha;
			}
			
			if(booster_icon != null)
			{
				booster_icon.GetComponent<UISprite>().alpha = alpha;
			}
			
			if(coin_icon != null)
			{
				coin_icon.GetComponent<UISprite>().alpha = alpha;
			}
			
			if(label != null)
			{
				label.GetComponent<UILabel>().alpha = alpha;
			}
		}
	}
	
	/// <summary>
	/// Gray uses the same owned look as Init, while ungray restores the buyable look and also
	/// clears the quantity text.
	/// </summary>
	public void GrayMe(bool gray)
	{
		if(gray)
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = true;
			}
			if(box_bg != null)
			{
				box_bg.enabled = false;
			}
			
			coin_icon.enabled = false;
			label.enabled = false;
		}
		else
		{
			if(selected_bg != null)
			{
				selected_bg.enabled = false;
			}
			if(box_bg != null)
			{
				box_bg.enabled = true;
			}
			
			coin_icon.enabled = true;
			label.enabled = true;
			UILabel quantity_label = qty_txt_go.GetComponent<UILabel>();
			quantity_label.text = string.Empty;
		}
	}
}
