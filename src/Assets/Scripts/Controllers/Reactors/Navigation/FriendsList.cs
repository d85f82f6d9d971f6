/*
 * Each time the object is enabled, fills six or seven slots with a leaderboard for the current
 * level. Friends with a score for that level are placed highest first, plus the player if absent.
 * Leftover slots get random friends as invites, and any slots still left over are deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class FriendsList : MonoBehaviour {
	
	public UILabel topScores;
	
	public GameObject slot_1;
	public GameObject slot_2;
	public GameObject slot_3;
	public GameObject slot_4;
	public GameObject slot_5;
	public GameObject slot_6;
	
	public GameObject slot_7;
	
	private Dictionary<string, UserVO> _random_friends = new Dictionary<string, UserVO>();
	private List<GameObject> _slots;
	private List<UserVO> _friends;
	
	private const int MAX_SLOTS = 7;
	
	void OnEnable() {
		
		SetList();
		
		if(topScores != null) {
			topScores.text = TextUtil.Instance.GetText("text_top");
		}
		
	}
	
	public void SetList(){
		
		_slots = new List<GameObject>();
		_slots.Add(slot_1);
		_slots.Add(slot_2);
		_slots.Add(slot_3);
		_slots.Add(slot_4);
		_slots.Add(slot_5);
		_slots.Add(slot_6);
		// The seventh slot is optional, so the list holds six or seven entries.
		if(slot_7 != null) {
			_slots.Add(slot_7);
		}
		
		//Init friends (only friends that have progress on current level)
		int current_level = LevelModel.Instance.current_level - 1;
		
		List<UserVO> _temp_friends = new List<UserVO>();
		bool has_player = false;
		foreach(KeyValuePair<string,UserVO> kvp in PlayerModel.Instance.friends) {
			if(kvp.Value.hi_scores.ContainsKey(current_level)) {
				_temp_friends.Add(kvp.Value);
				if(kvp.Value.user_id == PlayerModel.Instance.player.user_id) {
					has_player = true;
				}
			}
		}
		// If the player is not among the scored friends, a zero is written into the player's own
		// hi_scores for this level so the sort below can read it.
		if(!has_player) {
			PlayerModel.Instance.player.hi_scores[current_level] = 0;
			_temp_friends.Add(PlayerModel.Instance.player);
		}
		
		// The sort is ascending and the loop reads from the end, so scores 50, 90, 70 fill slots
		// 0, 1, 2 with 90, 70, 50.
		_friends = _temp_friends.OrderBy(o => o.hi_scores[current_level]).ToList();
		
		//Init random friends
		_random_friends = PlayerModel.Instance.random_friends;
		
		//Set friends in slots
		int index = 0;
		for(int i=0; i<_slots.Count; i++) {
			FriendSlot slot = _slots[i].GetComponent<FriendSlot>();
			if(i < _friends.Count) {
				UserVO friend_vo = _friends[_friends.Count - (i+1)];
				if(friend_vo.is_friend) {
					slot.FriendMode(friend_vo,i);
				} else {
					slot.PlayerMode(friend_vo,i);
				}
			} else {
				// index counts invites placed so far, separately from i, so invites start at the
				// first random-friend key whatever slot they land in.
				if(_random_friends.Count > index) {
					List<string> list = new List<string>(_random_friends.Keys);
					UserVO friend_vo = _random_friends[ list[index] ];
					
					slot.InviteMode(friend_vo,i);
					index ++;
				} else {
					slot.Deactivate(i);
				}
			}
			
		}
		
	}
	
	
}
