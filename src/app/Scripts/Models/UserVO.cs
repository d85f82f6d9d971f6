/*
 * Another user's data from AMF, plus lazy avatar loading. Refresh requests the photo texture,
 * SetPicture keeps a usable texture and notifies the callbacks queued by GetFriendsTexture, and
 * exceptions thrown by listeners are swallowed.
 */
using System;
using System.Collections.Generic;
using Amf;
using UnityEngine;

public class UserVO : BaseData
{
	public bool is_friend = false;
	public string user_id;
	public string username;
	private string _photo_Path;
	public int the_value;
	public int treasures;
	public int treasures_added;
	
	public int overall_score=0;
	public int max_level=0;
	
	public string hi_scores_stars;
	public Dictionary<int,int> stars = new Dictionary<int,int>();
	public Dictionary<int,int> hi_scores = new Dictionary<int,int>();
	public Texture2D avatar;
	
	public string photo_Path
	{
		get { return _photo_Path; }
		set
		{
			_photo_Path = value;
		}
	}
	
	public delegate void EventHandlerFriend(UserVO user);
	private EventHandlerFriend onAvatarReady;	
	
	private bool isPictureNormal;

    public int attemptsPerSession;
		
	protected override void fillData(Amf3Object data) {
		is_friend = false;
		user_id = (string)data["userId"];
		username = (string)data["username"];
		the_value = (int)data["value"];
		treasures = (int)data["treasures"];
		overall_score = (int)data["overallScore"];
		max_level = (int)data["maxLevel"];
		
		// highScores holds comma-separated "score-stars" pairs, stored under their position index.
		hi_scores_stars = (string)data["highScores"];
		if (!string.IsNullOrEmpty(hi_scores_stars)) {
			string[] pairs = hi_scores_stars.Split(new char[] {','});
			string pair = string.Empty;
			for (int i = 0; i < pairs.Length; i++) {
				pair = pairs[i];
				string[] pair_data = pair.Split(new char[] {'-'});
				hi_scores[i] = int.Parse(pair_data[0]);
				stars[i] = int.Parse(pair_data[1]);
			}
		}
	}
	
	public string FirstName()
	{
		// Split always returns at least one element, so this returns the text before the first
		// space.
		string[] first_name_array = username.Split(new char[] {' '});
		if (first_name_array.Length > 0)
		{
			return first_name_array[0];
		}
		
		return username;
	}
	
	public void Refresh()
	{
		// Once a picture has been accepted, Refresh does nothing more. Until then it requests the
		// texture, or, if an avatar is already set, marks it normal and notifies.
		if(!isPictureNormal)
		{
			if(avatar == null)
			{
				try {
					WWWSingleton.Instance.RunRequestGetTexture(photo_Path, SetPicture);
				}
				catch(System.Exception ex) {
					isPictureNormal = false;
					Debug.Log(ex.Message);
				}
			} 
			else 
			{
				isPictureNormal = true;
				if (onAvatarReady != null) {
					try {
						onAvatarReady(this);
					} catch {}
				}
			}
		}
	}
	
	/// <summary>
	/// Assumes the avatar has already loaded.
	/// </summary>
	public Texture2D GetFriendsTexture() {
		avatar.wrapMode = TextureWrapMode.Clamp;
		return avatar;
	}
	
	/// <summary>
	/// Calls back at once if the avatar exists, otherwise queues the callback. Queued callbacks
	/// stay subscribed until RemoveListener is called.
	/// </summary>
	public void GetFriendsTexture(EventHandlerFriend callback) {
		if(avatar != null) {
			callback(this);
		} else {
			onAvatarReady += callback;
		}
	}
	
	public void RemoveListener(EventHandlerFriend callback) {
		onAvatarReady -= callback;
	}	
	
	private void SetPicture(Texture2D texture)
	{
		if(texture == null)
		{
			return;
		}
		
		// An 8x8 texture is rejected like null, leaving avatar unset so a later Refresh requests
		// it again.
		if(texture.width == 8 && texture.height == 8) {
			return;
		}
		
		avatar = texture;
		isPictureNormal = true;
		if (onAvatarReady != null) {
			try {
				onAvatarReady(this);
			} catch {}
		}
	}
}
