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
		ClickSender cs = this.gameObject.GetComponent<ClickSender>();
		cs.MouseHold += OnMouseHold;
	}
	
	//Update Booster Buttons!!!!!!
	public void Init()
	{
		NGUITools.SetActive(gameObject, true);
		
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
		
		if(item_name == "extra_cards")
		{
			booster_icon.spriteName = "pre_level_add_5_cards";
		}
		if(item_name == "save_card")
		{
			booster_icon.spriteName = "pre_level_save_card";
		}
		if(item_name == "extra_joker")
		{
			booster_icon.spriteName = "pre_level_joker";
		}
		if(item_name == "wild_card")
		{
			booster_icon.spriteName = "pre_level_wild";
		}
		if(item_name == "extra_time")
		{
			booster_icon.spriteName = "pre_level_time_15";
		}
		if(booster_plus_2 != null)
		{
			booster_plus_2.enabled = false;
		}
		
		if(item_name == "start_with_joker")
		{
			booster_icon.spriteName = "pre_level_joker";
		}
		
		if(item_name == "unlock_all_slotes")
		{
			booster_icon.spriteName = "pre_level_unlock_slotes";
		}
		
		if(item_name == "add_jokers")
		{
			booster_icon.spriteName = "pre_level_joker";
			booster_plus_2.enabled = true;
		}
		
		if(item_name == "add_cards_and_joker")
		{
			booster_icon.spriteName = "pre_level_add_5_cards";
		}
		
		
		if(!tablet_mode)
		{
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
		if(_tip_go == null)
		{
			_tip_go = NGUITools.AddChild(this.gameObject, tip_pf);
			
			TipPrice tip_cs = _tip_go.GetComponent<TipPrice>();
			ItemVO item = AppModel.Instance.items_library[item_name];
		
			string title = TextUtil.Instance.GetText("booster_" + item.name);
			string txt_number = string.Empty + item.price;
			string description = TextUtil.Instance.GetText("info_" + item.name);

			tip_cs.DressMe(title, txt_number, description, new Vector3(0, 70, 0));
			tip_cs.ShowIcon("coin");
			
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
		quantity_label.text = "x" + qty;
	}
	
	public void GrayBoosterSprites(bool b)
	{
		if(tablet_mode)
		{
			float alpha = 1.0f;
			if(b){alpha = 0.5f;}
			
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
	
	public void GrayMe(bool b)
	{
		if(b)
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
