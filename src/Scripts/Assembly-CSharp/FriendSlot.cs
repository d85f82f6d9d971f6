/*
 * A numbered slot showing a user's name or score and avatar in one of three modes. InviteMode
 * makes a click invite the friend, FriendMode makes it send a life gift, and PlayerMode locks the
 * slot for the player's own entry. Deactivate blanks the slot. Awake disables the slot's UIPanel,
 * OnEnable shows the default avatar hidden, and ReinitAvatar re-enables both after sizing, so the
 * slot appears only once it is scaled. ShowPhoto asks the UserVO for its texture through a
 * callback that removes itself when fired.
 */
using System.Collections;
using UnityEngine;

public class FriendSlot : MonoBehaviour
{
	public UISprite heart;

	public UISprite plus;

	public GameObject number_txt_go;

	public GameObject up_txt_go;

	public GameObject down_txt_go;

	public Texture def_avatar;

	public UISprite number_holder;

	public UITexture avatar;

	public Texture friendTexture;

	public bool tabletSize;

	private string _imageURL;

	private UITexture ui_texture;

	private UserVO _friend;

	private UIPanel panelController;

	private UserVO.EventHandlerFriend avatarCallback;

	/// <summary>
	/// Defaults to 60 and drops to 40 in OnEnable when tabletSize is set. It never returns to 60.
	/// </summary>
	private int avatarSize = 60;

	private void OnEnable()
	{
		avatar.mainTexture = def_avatar;
		if (tabletSize)
		{
			avatarSize = 40;
		}
		if (avatar != null && avatar.gameObject != null)
		{
			avatar.enabled = false;
			StartCoroutine(ReinitAvatar());
		}
	}

	private void Awake()
	{
		panelController = base.gameObject.GetComponent<UIPanel>();
		if (panelController != null)
		{
			panelController.enabled = false;
		}
	}

	private IEnumerator ReinitAvatar()
	{
		// Waits two frames, one before sizing the number holder and one before sizing and showing
		// the avatar and panel.
		yield return new WaitForEndOfFrame();
		if (number_holder != null)
		{
			number_holder.transform.localScale = new Vector3(26f, 26f, 1f) * AppConfig.Instance.dialogsMulty;
		}
		yield return new WaitForEndOfFrame();
		avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1f);
		avatar.enabled = true;
		if (panelController != null)
		{
			panelController.enabled = true;
		}
	}

	public void InviteMode(UserVO friend, int number)
	{
		_friend = friend;
		ClickSender clickSender = base.gameObject.GetComponent<ClickSender>();
		clickSender.is_locked = false;
		// Unsubscribing a handler that was not attached does nothing. Removing both and then
		// adding one leaves exactly one click action when slots switch modes.
		clickSender.MouseClick -= SendLife;
		clickSender.MouseClick -= InviteFriend;
		clickSender.MouseClick += InviteFriend;
		UILabel label = up_txt_go.GetComponent<UILabel>();
		label.text = TextUtil.Instance.GetText("text_invite");
		label = number_txt_go.GetComponent<UILabel>();
		// The shown rank is 1-based. For example, number 0 displays "1".
		label.text = string.Empty + (number + 1);
		label = down_txt_go.GetComponent<UILabel>();
		label.text = friend.FirstName();
		heart.enabled = false;
		plus.enabled = true;
		_imageURL = friend.photo_Path;
		ShowPhoto(true);
	}

	public void FriendMode(UserVO friend, int number)
	{
		_friend = friend;
		ClickSender clickSender = base.gameObject.GetComponent<ClickSender>();
		clickSender.is_locked = false;
		clickSender.MouseClick -= InviteFriend;
		clickSender.MouseClick -= SendLife;
		clickSender.MouseClick += SendLife;
		UILabel label = up_txt_go.GetComponent<UILabel>();
		label.text = friend.FirstName();
		label = number_txt_go.GetComponent<UILabel>();
		label.text = string.Empty + (number + 1);
		label = down_txt_go.GetComponent<UILabel>();
		// Scores are looked up under current_level - 1, and a friend with no entry shows "0".
		if (friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1))
		{
			label.text = string.Empty + friend.hi_scores[LevelModel.Instance.current_level - 1];
		}
		else
		{
			label.text = "0";
		}
		if (AppConfig.Instance.GIFT_LIFE_ALLOWED)
		{
			heart.enabled = true;
		}
		else
		{
			heart.enabled = false;
			// When life gifts are off, the heart is hidden and the collider is disabled, so the
			// slot takes no clicks.
			clickSender.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		plus.enabled = false;
		_imageURL = friend.photo_Path;
		ShowPhoto(true);
	}

	public void PlayerMode(UserVO friend, int number)
	{
		_friend = friend;
		ClickSender clickSender = base.gameObject.GetComponent<ClickSender>();
		// Locks the slot without detaching any handler attached by an earlier mode.
		clickSender.is_locked = true;
		UILabel label = up_txt_go.GetComponent<UILabel>();
		// An empty first name falls back to the localized guest text.
		if (friend.FirstName().Length > 0)
		{
			label.text = friend.FirstName();
		}
		else
		{
			label.text = TextUtil.Instance.GetText("Prelevel.Guest");
		}
		label = number_txt_go.GetComponent<UILabel>();
		label.text = string.Empty + (number + 1);
		label = down_txt_go.GetComponent<UILabel>();
		if (friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1))
		{
			label.text = string.Empty + friend.hi_scores[LevelModel.Instance.current_level - 1];
		}
		else
		{
			label.text = "0";
		}
		heart.enabled = false;
		plus.enabled = false;
		_imageURL = friend.photo_Path;
		ShowPhoto(true);
	}

	/// <summary>
	/// Clears both texts but keeps the rank number, and leaves the avatar untouched.
	/// </summary>
	public void Deactivate(int number)
	{
		ClickSender clickSender = base.gameObject.GetComponent<ClickSender>();
		clickSender.is_locked = true;
		UILabel label = up_txt_go.GetComponent<UILabel>();
		label.text = string.Empty;
		label = number_txt_go.GetComponent<UILabel>();
		label.text = string.Empty + (number + 1);
		label = down_txt_go.GetComponent<UILabel>();
		label.text = string.Empty;
		heart.enabled = false;
		plus.enabled = false;
	}

	public void ShowPhoto(bool show)
	{
		StartCoroutine(ShowPhotoIE(show));
	}

	private IEnumerator ShowPhotoIE(bool show)
	{
		yield return new WaitForEndOfFrame();
		// Does nothing when show is false or the friend has no photo path. The friendTexture
		// placeholder is applied before the real texture arrives.
		if (show && !string.IsNullOrEmpty(_friend.photo_Path))
		{
			avatar.material = null;
			avatar.mainTexture = friendTexture;
			avatar.shader = Shader.Find("Unlit/Transparent Colored");
			// The delegate is cached so the same instance can be removed later in
			// OnPlayerInitialized.
			if (avatarCallback == null)
			{
				avatarCallback = OnPlayerInitialized;
			}
			_friend.GetFriendsTexture(avatarCallback);
			_friend.Refresh();
		}
	}

	private void OnPlayerInitialized(UserVO friend)
	{
		// Unity's object check skips the assignment if the avatar widget has been destroyed before
		// the texture arrived.
		if (avatar)
		{
			avatar.mainTexture = friend.GetFriendsTexture();
		}
		if (avatarCallback != null)
		{
			// The listener is removed after the first delivery, so later refreshes do not rewrite
			// this slot.
			_friend.RemoveListener(avatarCallback);
		}
	}

	/// <summary>
	/// Builds a new material for each call. If the shader is missing, it reports an error and
	/// leaves the avatar unchanged.
	/// </summary>
	public void SetAvatar(Texture2D _texture)
	{
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		if (shader == null)
		{
			AppModel.Instance.SendStats_error("avatar", "[FriendSlot] [SetAvatar] Shader not found");
			return;
		}
		Material material = new Material(shader);
		material.name = "ForAvatar";
		avatar.material = material;
		avatar.material.mainTexture = _texture;
		avatar.transform.localScale = new Vector3(avatarSize * AppConfig.Instance.dialogsMulty, avatarSize * AppConfig.Instance.dialogsMulty, 1f);
	}

	private IEnumerator LoadImage()
	{
		if (!string.IsNullOrEmpty(_imageURL))
		{
			WWW loadingImage = null;
			try
			{
				loadingImage = new WWW(_imageURL);
			}
			catch
			{
				throw;
			}
			if (loadingImage != null)
			{
				yield return loadingImage;
				if (loadingImage.error == null && loadingImage.texture.width > 10 && loadingImage.texture.height > 10)
				{
					_friend.avatar = loadingImage.texture;
					SetAvatar(loadingImage.texture);
				}
				loadingImage.Dispose();
				loadingImage = null;
			}
		}
		yield return 0;
	}

	private void InviteFriend(ClickSenderEvent cse)
	{
		// After inviting, both icons are hidden, but the handler stays attached until the mode
		// changes.
		FacebookController.Instance.InviteGivenFriend(_friend.user_id);
		heart.enabled = false;
		plus.enabled = false;
	}

	private void SendLife(ClickSenderEvent cse)
	{
		// Sends the configured life gift to this friend, then hides the icons as a sent cue.
		FacebookController.Instance.SendGift(_friend.user_id, AppConfig.Instance.GIFT_LIFE);
		heart.enabled = false;
		plus.enabled = false;
	}
}
