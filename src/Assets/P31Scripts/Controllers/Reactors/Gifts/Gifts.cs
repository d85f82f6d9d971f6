using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The gifts pop-up: one GiftSlot row per pending gift (PlayerModel.gifts_pending). A row is locked, with its cooldown
// counting down, while the player has already received the most gifts of that kind allowed in the cooldown.
public class Gifts : MonoBehaviour {
	
	public GameObject gift_slot_pf;
	public UIGrid grid;
	public GameObject close_btn;
	
	private List<GiftSlot> _slots = new List<GiftSlot>();
	
	void Show() {
		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick -= CloseMe;
		click_sender.MouseClick += CloseMe;
		
		RefreshGiftsList();
	}
	
	public void RefreshGiftsList() {
		for(int i=0; i<_slots.Count; i++) {
			NGUITools.Destroy(_slots[i].gameObject);
		}
		_slots.Clear();
		
		double now = ChronoModel.Instance.current_time;
		
		for(int i=0; i<PlayerModel.Instance.gifts_pending.Count; i++) {
			GiftVO gift = PlayerModel.Instance.gifts_pending[i];
			
			GameObject go = NGUITools.AddChild(grid.gameObject, gift_slot_pf);
			NGUITools.SetActive(go, true);
			
			GiftSlot slot = go.GetComponent<GiftSlot>();
			slot.gift = gift;
			slot.giftsPanel = this;
			slot.DressMe(gift.label, string.Empty, gift.name);
			
			if(gift.sender != null) {
				slot.info_txt.text = gift.sender.username;
				slot.ShowPhoto(gift.sender.photo_Path);
			}
			
			bool locked = false;
			if(PlayerModel.Instance.gifts_received.ContainsKey(gift.label)) {
				GiftVO received = PlayerModel.Instance.gifts_received[gift.label];
				double left = received.localTimeCounterFinish - now;
				if(left > 0 && received.quantity >= received.max_quantity) {
					locked = true;
					slot.time_left = left;
				}
			}
			slot.Lock(locked);
			
			_slots.Add(slot);
		}
		
		grid.Reposition();
	}
	
	void CloseMe(ClickSenderEvent cse) {
		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick -= CloseMe;
		
		NGUITools.SetActive(gameObject, false);
	}
}
