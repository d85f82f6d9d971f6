/*
 * Shows another user's avatar beside a level placeholder, with a gift button that sends them a
 * life. Init stores the user and photo path, shows a fallback texture, asks the user for their
 * friend texture and starts ReturnAvatar. After two frames, ReturnAvatar scales and places the
 * avatar using the placeholder's avatarPosition and the shared dialogsMulty factor. It shows the
 * gift only when the user is not the current player and GIFT_LIFE_ALLOWED is set. SetAvatar
 * repeats the same layout at once with a new material, and LoadImage downloads the photo and
 * passes it to SetAvatar.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LevelPlaceholderAvatar : MonoBehaviour
{	
	public UITexture avatarPhoto;
	public UISprite avatarHolder;
	public UISprite gift;	
	
	public BoxCollider collider;

	public Texture friendTexture;
	
	[HideInInspector]
	public LevelPlaceholder levelPlaceholder;
	
	private string _photo_path;
	private UserVO _user;
	
	private Vector3 avatarVSize;
	
	private int avatarSize = 40;
	private int avatarDistance = 55;

	private UserVO.EventHandlerFriend avatarCallback;
	private GameObject arrow_go;
	public void Init(string photo_path, UserVO user)
	{

		// On a missing user or path nothing is stored, so _user stays null and OnClick would then
		// have no user to send a gift to.
		if(user == null || string.IsNullOrEmpty(photo_path))
		{
			
			Debug.Log("[LevelPlaceholderAvatar] [Init] user is null - return");
			return;
		}

		_photo_path = photo_path;
		_user = user;
		
		// The fields are stored before this check, but the coroutine started below needs an active
		// GameObject, so layout is skipped here.
		if(!gameObject.activeInHierarchy)
		{
			Debug.Log("[LevelPlaceholderAvatar] [Init] gameObject is not active");
			return;
		}

		avatarPhoto.material = null;
		avatarPhoto.mainTexture = friendTexture;
		avatarPhoto.shader = Shader.Find("Unlit/Transparent Colored");


		// The delegate is built once and reused so that OnPlayerInitialized can remove this same
		// instance from the user's listeners.
		if ( avatarCallback == null ) {
			avatarCallback = new UserVO.EventHandlerFriend(OnPlayerInitialized);
		}

		_user.GetFriendsTexture(avatarCallback);
		_user.Refresh();
		
		// The collider is 1.5 times the avatar size, scaled by dialogsMulty; a factor of 1 gives
		// 60 by 60. It stays disabled until the gift decision is made.
		collider.size = new Vector3(avatarSize * 1.5f * AppConfig.Instance.dialogsMulty, avatarSize * 1.5f * AppConfig.Instance.dialogsMulty, 1);
		collider.center = new Vector3(0, 0, -5);
		
		collider.enabled = false;
		
		if(_user != null)
		{
			if(PlayerModel.Instance.player != null)
			{
				if(_user.user_id != PlayerModel.Instance.player.user_id) 
				{
							
					gift.MakePixelPerfect();
					// This puts the gift at the avatar's lower-left corner: with a factor of 1 the
					// offset is (-16, -16).
					gift.transform.localPosition = new Vector3(-avatarSize * 0.4f * AppConfig.Instance.dialogsMulty, -avatarSize * 0.4f * AppConfig.Instance.dialogsMulty, -2);
					gift.transform.localScale *= 0.7f;

					NGUITools.SetActive(gift.gameObject, false);
				}
			}
		}

		StartCoroutine(ReturnAvatar());
	}
	
	private IEnumerator ReturnAvatar()
	{
		// Layout runs only after two end-of-frame points have passed.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		avatarPhoto.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		avatarHolder.transform.localScale *= AppConfig.Instance.dialogsMulty;

		

		NGUITools.SetActive(avatarPhoto.gameObject, true);
		NGUITools.SetActive(avatarHolder.gameObject, true);
		
		Vector3 avatarPos = Vector3.zero;
		// The avatar sits left by default at x = -55 times the factor, for example -82.5 at 1.5.
		// Right mirrors this to +82.5, and Bottom moves it to (0, -82.5).
		avatarPos.x = -avatarDistance * AppConfig.Instance.dialogsMulty;
		if(levelPlaceholder != null)
		{
			if(levelPlaceholder.avatarPosition == AvatarPosition.Right)
			{
				avatarPos.x = avatarPos.x * -1;
			}
			
			if(levelPlaceholder.avatarPosition == AvatarPosition.Bottom)
			{
				avatarPos.x = 0;
				avatarPos.y = -avatarDistance * AppConfig.Instance.dialogsMulty;
			}
		}
		
		avatarPos.z = -1;

		transform.localPosition = avatarPos;
		
		
		if(_user != null)
		{
			
			if(PlayerModel.Instance.player != null)
			{
				// The gift is only for other users, and the collider stays on only when gifting is
				// allowed. Depth 9999 draws the gift above the other widgets.
				if(_user.user_id != PlayerModel.Instance.player.user_id)
				{					
					collider.enabled = true;
					gift.depth = 9999;

					if(AppConfig.Instance.GIFT_LIFE_ALLOWED) {
						NGUITools.SetActive(gift.gameObject, true);
					}
					else {
						NGUITools.SetActive(gift.gameObject, false);
						collider.enabled = false;
					}
				}
			}	
		}
	}
	/// <summary>
	/// This callback from GetFriendsTexture swaps in the loaded texture, then unsubscribes so later
	/// refreshes don't apply it again.
	/// </summary>
	void OnPlayerInitialized( UserVO fr ) {
		if ( avatarPhoto )					
			avatarPhoto.mainTexture = fr.GetFriendsTexture();
		
		if ( avatarCallback != null ) {
			_user.RemoveListener(avatarCallback);
		}
	}

	/// <summary>
	/// The collider is disabled and the gift hidden before sending, so one click sends one gift.
	/// </summary>
	void OnClick() {
	
		collider.enabled = false;
		NGUITools.SetActive(gift.gameObject, false);
		
		FacebookController.Instance.SendGift(_user.user_id, AppConfig.Instance.GIFT_LIFE);
	}

	
	/// <summary>
	/// This does the same layout as ReturnAvatar but at once, on a new material holding the
	/// texture. If the shader is missing, it reports an error stat and changes nothing.
	/// </summary>
	public void SetAvatar( Texture2D _texture )
	{
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		if ( shader == null ) {
			AppModel.Instance.SendStats_error("map", "[LevelPlaceholderAvatar] [SetAvatar] Shader not found");
			return;
		}
		NGUITools.SetActive( avatarHolder.gameObject, true );
		NGUITools.SetActive( avatarPhoto.gameObject, true );

		//create material
		Material mat	= new Material( shader );
		mat.name		= "ForAvatar";

		avatarPhoto.material	= mat;
		avatarPhoto.material.mainTexture = _texture;

		avatarPhoto.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1);
		avatarHolder.transform.localScale *= AppConfig.Instance.dialogsMulty;
		
		Vector3 avatarPos = Vector3.zero;
		avatarPos.x = -avatarDistance * AppConfig.Instance.dialogsMulty;
		if(levelPlaceholder != null)
		{
			if(levelPlaceholder.avatarPosition == AvatarPosition.Right)
			{
				avatarPos.x = avatarPos.x * -1;
			}
			
			if(levelPlaceholder.avatarPosition == AvatarPosition.Bottom)
			{
				avatarPos.x = 0;
				avatarPos.y = -avatarDistance * AppConfig.Instance.dialogsMulty;
			}
		}
		
		avatarPos.z = -1;
		
		transform.localPosition = avatarPos;
		
		if(_user != null)
		{
			
			if(PlayerModel.Instance.player != null)
			{
				if(_user.user_id != PlayerModel.Instance.player.user_id)
				{					
					collider.enabled = true;
					gift.depth = 9999;

					if(AppConfig.Instance.GIFT_LIFE_ALLOWED) {
						NGUITools.SetActive(gift.gameObject, true);
					}
					else {
						NGUITools.SetActive(gift.gameObject, false);
						collider.enabled = false;
					}
				}
			}
				
			
		}
	}
	
	/// <summary>
	/// This waits one frame, then downloads _photo_path. It accepts only textures wider and taller
	/// than 10 pixels, stores the texture on _user (or on the player when _user is null), then
	/// calls SetAvatar.
	/// </summary>
	private IEnumerator LoadImage() 
	{
		yield return new WaitForEndOfFrame();
		
		if(_photo_path != null && _photo_path != "")
		{
			WWW loadingImage = null;
			try {
				loadingImage = new WWW( _photo_path );
			}
			catch(Exception e) {
				throw e;
			}

			if(loadingImage != null)
			{

				// Execution resumes here only when the download has finished.
				yield return loadingImage;
				
				if ( loadingImage.error == null )
				{
					if(loadingImage.texture.width > 10 && loadingImage.texture.height > 10)
					{
						if(_user != null)
						{
							_user.avatar = loadingImage.texture;
						}
						else 
						{
							PlayerModel.Instance.player.avatar = loadingImage.texture;
						}
						
						SetAvatar(loadingImage.texture);
					}
					else {
						Debug.Log("Avatar:: Texture.width=" + loadingImage.texture.width);
					}
				}
				else {
					Debug.Log("Avatar:: loadingImage.error="+loadingImage.error);
				}
				// The request is disposed after both the success and the error branch.
				loadingImage.Dispose();
				loadingImage = null;
			}
			else {
				Debug.LogWarning("Avatar:: loadingImage is NULL! url=" + _photo_path);
			}
		}
	}
}
