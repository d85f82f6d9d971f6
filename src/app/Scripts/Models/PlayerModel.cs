/*
 * Persistent singleton with the player's data, friends looked up by user id and by level, and gift
 * lists, plus a DataUpdate event with no arguments. Callers change the public collections, then
 * call Updated to notify listeners. OnDisable drops every subscriber, so handlers added earlier
 * must subscribe again afterwards.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PlayerModel : MonoBehaviour
{
	public delegate void SendUpdate();
	SendUpdate _DataUpdate;
	
	public event SendUpdate DataUpdate
	{
		add
		{
			_DataUpdate += value;
		}
		remove
		{
			_DataUpdate -= value;
		}
	}
	
	public PlayerVO player = new PlayerVO();
	public Dictionary<string, UserVO> friends = new Dictionary<string, UserVO>();
	public Dictionary<int, UserVO> friendsToLevels = new Dictionary<int, UserVO>();
	
	public Dictionary<string, UserVO> random_friends = new Dictionary<string, UserVO>();
	public Dictionary<string, UserVO> facebook_friends = new Dictionary<string, UserVO>();
	
	public Dictionary<string, GiftVO> gifts_received = new Dictionary<string, GiftVO>();
	public List<GiftVO> gifts_pending = new List<GiftVO>();
	public string fb_token = "_";
	public string mobi_id = "_";
	
	static private PlayerModel _instance;
	static public PlayerModel Instance{
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PlayerModel");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PlayerModel>();
			}
			return _instance;
		}
	}
	
	public string device_id {
		get {
			// The first read saves SystemInfo.deviceUniqueIdentifier to PlayerPrefs, and later
			// reads return that saved value.
			if(PlayerPrefs.HasKey("deviceUniqueIdentifier")) return PlayerPrefs.GetString("deviceUniqueIdentifier");
			else {
				PlayerPrefs.SetString("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
				return PlayerPrefs.GetString("deviceUniqueIdentifier");
			}
		}
	}
	
	public void Updated() {
		if(_DataUpdate != null) _DataUpdate();
	}
	
	/// <summary>
	/// friends is searched before facebook_friends, so an id found in both returns the friends
	/// entry; random_friends is not searched, and an unknown id returns null.
	/// </summary>
	public UserVO GetUser(string user_id) {
		if(friends.ContainsKey(user_id)) {
			return friends[user_id];
		}
		if(facebook_friends.ContainsKey(user_id)) {
			return facebook_friends[user_id];
		}
		return null;
	}
	
	public void RemovePendingGift(string request_id) {
		// Removes only the first gift with the matching id; the break also stops the loop right
		// after RemoveAt shifts the list.
		for(int i=0;i < gifts_pending.Count;i++) {
			if(gifts_pending[i].request_id == request_id) {
				gifts_pending.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Clears all handlers, so no disabled object is called back by Updated.
	/// </summary>
	void OnDisable(){
		if(_DataUpdate != null){
			_DataUpdate = null;
		}
	}
}
