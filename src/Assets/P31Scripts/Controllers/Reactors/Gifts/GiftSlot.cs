/*
 * Shows one received gift as a row in a gifts panel, with its icon, title, countdown and the
 * sender's photo. DressMe fills the texts, picks the icon sprite from the gift type and sets the
 * avatar size. ShowPhoto only stores a URL; each OnEnable then runs a chain of coroutines
 * (InitIconSize, InitAvatar, LoadImage), each waiting for the end of a frame, which fetches that
 * URL. Update counts down time_left, rewrites the time label at most every 0.2 s, and once it hits
 * zero clears the gift's timers in PlayerModel and asks the panel to rebuild its list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GiftSlot : MonoBehaviour {

	[HideInInspector]
	public GiftVO gift;
	[HideInInspector]
	public Gifts giftsPanel;//Panel with this slot
	
	//Main element go
	public UITexture avatar;
	public UILabel title_txt;
	public UILabel info_txt;
	public UILabel time_txt;
	public GameObject accept_btn_go;
	
	public UISprite icon;
	public UISprite arrow;
	
	public PanelPositionInit panelInit;
	
	public ClickSender click_sender;
	
	private double _time_left;
	/// <summary>
	/// Setting this restarts the countdown clock from now, so time spent before the assignment is
	/// not subtracted.
	/// </summary>
	public double time_left {
		get {return _time_left;}
		set {
			_time_left = value;
			last_time_update = Time.time;
		}
	}
	/// <summary>
	/// Zero means no countdown is running; Update uses it as the flag that the finish step has not
	/// run yet.
	/// </summary>
	private float last_time_update = 0;
	private float time_update_delta = 0.2f;
	
	private string _imageURL;
	
	private UITexture ui_texture;
	
	private float avatarSize = 55;
	
	/// <summary>
	/// Caches the arrow's first scale so that enabling the slot again halves the original size, not
	/// an already halved one.
	/// </summary>
	private Vector3 arrow_scale = Vector3.zero;
	
	void OnEnable() {
		StartCoroutine(InitIconSize());
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	IEnumerator InitIconSize() {
		yield return new WaitForEndOfFrame();
		// The small life icon keeps its current size; every other sprite is set to its native
		// pixel size and then scaled to 47%.
		if(icon.spriteName == "gift_icon_small_life") {
			
		} else {
			icon.MakePixelPerfect();
			icon.transform.localScale *= 0.47f;	
		}
		
		if(arrow_scale == Vector3.zero) arrow_scale = arrow.transform.localScale;
		arrow.transform.localScale = arrow_scale * 0.5f;
		
		StartCoroutine(InitAvatar());
		
		title_txt.MakePixelPerfect();
		info_txt.MakePixelPerfect();
		time_txt.MakePixelPerfect();
	}
	
	public void DressMe(string gift_type, string time, string title) {
		
		gift_type = gift_type.ToLower();
		click_sender = accept_btn_go.GetComponent<ClickSender>();
		
		time_txt.text = time;
		title_txt.text = title;
		
		if(gift_type == AppConfig.Instance.GIFT_LIFE) {
			icon.spriteName = "life_1";
		}
		
		if(gift_type == AppConfig.Instance.GIFT_DWARF) {
			icon.spriteName = "booster_icon_dwarf";
		}
		
		if(gift_type == AppConfig.Instance.GIFT_ELF) {
			icon.spriteName = "booster_icon_elf";
		}
		
		if(gift_type == AppConfig.Instance.GIFT_WIZARD) {
			icon.spriteName = "booster_icon_wizard";
		}
		
		// Avatar is a 55-unit square multiplied by the dialog scale factor, set here and again
		// once the photo loads.
		avatar.transform.localScale = new Vector3(avatarSize,avatarSize,1)*AppConfig.Instance.dialogsMulty;
		panelInit.enabled = true;
		
	}
	
	IEnumerator InitAvatar() {
		
		yield return new WaitForEndOfFrame();
		
		avatar.enabled = true;
		
		StartCoroutine(LoadImage());
		
	}
	
	/// <summary>
	/// Needs click_sender, which DressMe assigns; locking greys out the button sprite and label
	/// almost instantly.
	/// </summary>
	public void Lock(bool locked) {
		click_sender.is_locked = locked;
		
			if(locked){
				TweenColor.Begin(click_sender.colliding_sprite,0.01f,Color.gray);
				TweenColor.Begin(click_sender.label_go,0.01f,Color.gray);
			} else {
				TweenColor.Begin(click_sender.colliding_sprite,0.01f,Color.white);
				TweenColor.Begin(click_sender.label_go,0.01f,Color.white);
			}
		
	}
	
	// Update is called once per frame
	void Update () {
		if(_time_left > 0 && Time.time - last_time_update > time_update_delta) {
			// Subtracts real elapsed time since the last tick. Example: 3725.4 s left gives 3725
			// s, 62 min, 1 h, so 2 min and 5 s, shown as "1:02:05"; 59 s shows "00:59".
			_time_left -= Time.time - last_time_update;
			last_time_update = Time.time;
			int time_left_i = (int)_time_left;
			int min_left = time_left_i/60;
			int hour_left = min_left/60;
			min_left -= hour_left*60;
			int sec_left = time_left_i - (min_left*60 + hour_left*60*60);
			string sec_left_text = sec_left.ToString();
			if(sec_left_text.Length == 1) sec_left_text = "0" + sec_left_text;
			string min_left_text = min_left.ToString();
			if(min_left_text.Length == 1) min_left_text = "0" + min_left_text;
			string time_left_text = string.Empty;
			if(hour_left > 0) time_left_text += hour_left.ToString() + ":";
			time_left_text += min_left_text + ":" + sec_left_text;
			time_txt.text = time_left_text;
			
		}
		// Fires once per finished countdown, or on the next frame if time_left was set to zero or
		// less; gift.label must be a key in gifts_received.
		if(_time_left <= 0 && last_time_update != 0) {
			last_time_update = 0;
			PlayerModel.Instance.gifts_received[gift.label].timestamp = 0;
			PlayerModel.Instance.gifts_received[gift.label].localTimeCounterFinish = 0;
			time_txt.text = string.Empty;
			giftsPanel.RefreshGiftsList();
		}
		
	}
	
	#region image loading
	
	public void ShowPhoto(string photo_url) {
		_imageURL = photo_url;
	}
	
	/// <summary>
	/// Does nothing without a URL. Downloaded images of 10 pixels or less on a side are ignored,
	/// and the avatar keeps what it had.
	/// </summary>
	private IEnumerator LoadImage() {
		
		if(!string.IsNullOrEmpty(_imageURL)) {
			
			WWW loadingImage = null;
			try {
				loadingImage = new WWW(_imageURL);
			} catch (Exception e) {
				
				throw e;
				
			}
			
			if(loadingImage != null) {
				
				yield return loadingImage;
				
				if(loadingImage.error == null) {
					
					Texture2D texture = loadingImage.texture;
					Debug.LogWarning("loadingImage.texture.width = " + texture.width);
					if(texture.width > 10 && texture.height > 10) {
						
						avatar.material = null;
						avatar.mainTexture = texture;
						avatar.shader = Shader.Find("Unlit/Transparent Colored");
						avatar.mainTexture.wrapMode = TextureWrapMode.Clamp;
						avatar.transform.localScale = new Vector3(avatarSize,avatarSize,1)*AppConfig.Instance.dialogsMulty;
						
					}
				} 
				
				// The request is released whether or not the download succeeded.
				loadingImage.Dispose();
				loadingImage = null;

			
			}
		}
		
		yield return 0;
		
	}
	#endregion
	
}
