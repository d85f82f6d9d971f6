using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The gifts pop-up: one GiftSlot row per pending gift (PlayerModel.gifts_pending). A row is locked, with its cooldown
// counting down, while the player has already received the most gifts of that kind allowed in the cooldown. Accepting one
// deletes its Facebook request and gives what it holds: a life (up to the life slots) or a booster to the player's items.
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
			slot.click_sender.click_sender_event.id = gift.request_id;
			slot.click_sender.MouseClick -= Accept;
			slot.click_sender.MouseClick += Accept;
			
			_slots.Add(slot);
		}
		
		grid.Reposition();
	}
	
	// cse.id is the gift's request id. The kind's count received in its cooldown goes up, which may lock its other rows.
	void Accept(ClickSenderEvent cse) {
		GiftVO gift = PlayerModel.Instance.gifts_pending.Find(g => g.request_id == cse.id);
		if(gift == null) return;
		
		FacebookController.Instance.DeleteAppRequest(gift.request_id);
		PlayerModel.Instance.RemovePendingGift(gift.request_id);
		
		PlayerVO player = PlayerModel.Instance.player;
		if(gift.label == AppConfig.Instance.GIFT_LIFE) {
			player.lives = Mathf.Min(player.lives + gift.quantity, player.life_slots);
		} else {
			string booster = gift.label == AppConfig.Instance.GIFT_DWARF ? AppConfig.BOOST_DWARF : gift.label == AppConfig.Instance.GIFT_ELF ? AppConfig.BOOST_ELF : AppConfig.BOOST_WIZARD;
			AppModel.Instance.items_library[booster].quantity += gift.quantity;
		}
		
		double now = ChronoModel.Instance.current_time;
		GiftVO received;
		if(!PlayerModel.Instance.gifts_received.TryGetValue(gift.label, out received)) {
			received = new GiftVO();
			received.label = gift.label;
			PlayerModel.Instance.gifts_received.Add(gift.label, received);
		}
		received.cooldown = AppConfig.Instance.giftsCooldowns[gift.label];
		received.max_quantity = AppConfig.Instance.giftsMaxQnt[gift.label];
		if(received.localTimeCounterFinish <= now) {
			received.quantity = 0;
			received.localTimeCounterFinish = now + received.cooldown;
		}
		received.quantity += gift.quantity;
		
		PlayerModel.Instance.Updated();
		AppConfig.Instance.giftsButton.SetCount();
		RefreshGiftsList();
	}
	
	void CloseMe(ClickSenderEvent cse) {
		ClickSender click_sender = close_btn.GetComponent<ClickSender>();
		click_sender.MouseClick -= CloseMe;
		
		NGUITools.SetActive(gameObject, false);
	}
}
