using System.Collections;
using UnityEngine;

public class FriendSlot : MonoBehaviour
{
	public UISprite heart_go;

	public UISprite plus_go;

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
		yield return new WaitForEndOfFrame();
		if (number_holder != null)
		{
			number_holder.transform.localScale = new Vector3(26f, 26f, 1f) * AppConfig.Instance.dialogsMulty;
		}
		yield return new WaitForEndOfFrame();
		avatar.transform.localScale = new Vector3((float)avatarSize * AppConfig.Instance.dialogsMulty, (float)avatarSize * AppConfig.Instance.dialogsMulty, 1f);
		avatar.enabled = true;
		if (panelController != null)
		{
			panelController.enabled = true;
		}
	}

	public void InviteMode(UserVO friend, int number)
	{
		_friend = friend;
		ClickSender component = base.gameObject.GetComponent<ClickSender>();
		component.is_locked = false;
		component.MouseClick -= SendLife;
		component.MouseClick -= InviteFriend;
		component.MouseClick += InviteFriend;
		UILabel component2 = up_txt_go.GetComponent<UILabel>();
		component2.text = TextUtil.Instance.GetText("text_invite");
		component2 = number_txt_go.GetComponent<UILabel>();
		component2.text = string.Empty + (number + 1);
		component2 = down_txt_go.GetComponent<UILabel>();
		component2.text = friend.FirstName();
		heart_go.enabled = false;
		plus_go.enabled = true;
		_imageURL = friend.photo_Path;
		ShowPhoto(true);
	}

	public void FriendMode(UserVO friend, int number)
	{
		_friend = friend;
		ClickSender component = base.gameObject.GetComponent<ClickSender>();
		component.is_locked = false;
		component.MouseClick -= InviteFriend;
		component.MouseClick -= SendLife;
		component.MouseClick += SendLife;
		UILabel component2 = up_txt_go.GetComponent<UILabel>();
		component2.text = friend.FirstName();
		component2 = number_txt_go.GetComponent<UILabel>();
		component2.text = string.Empty + (number + 1);
		component2 = down_txt_go.GetComponent<UILabel>();
		if (friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1))
		{
			component2.text = string.Empty + friend.hi_scores[LevelModel.Instance.current_level - 1];
		}
		else
		{
			component2.text = "0";
		}
		if (AppConfig.Instance.GIFT_LIFE_ALLOWED)
		{
			heart_go.enabled = true;
		}
		else
		{
			heart_go.enabled = false;
			component.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		plus_go.enabled = false;
		_imageURL = friend.photo_Path;
		ShowPhoto(true);
	}

	public void PlayerMode(UserVO friend, int number)
	{
		_friend = friend;
		ClickSender component = base.gameObject.GetComponent<ClickSender>();
		component.is_locked = true;
		UILabel component2 = up_txt_go.GetComponent<UILabel>();
		if (friend.FirstName().Length > 0)
		{
			component2.text = friend.FirstName();
		}
		else
		{
			component2.text = TextUtil.Instance.GetText("Prelevel.Guest");
		}
		component2 = number_txt_go.GetComponent<UILabel>();
		component2.text = string.Empty + (number + 1);
		component2 = down_txt_go.GetComponent<UILabel>();
		if (friend.hi_scores.ContainsKey(LevelModel.Instance.current_level - 1))
		{
			component2.text = string.Empty + friend.hi_scores[LevelModel.Instance.current_level - 1];
		}
		else
		{
			component2.text = "0";
		}
		heart_go.enabled = false;
		plus_go.enabled = false;
		_imageURL = friend.photo_Path;
		ShowPhoto(true);
	}

	public void Deactivate(int number)
	{
		ClickSender component = base.gameObject.GetComponent<ClickSender>();
		component.is_locked = true;
		UILabel component2 = up_txt_go.GetComponent<UILabel>();
		component2.text = string.Empty;
		component2 = number_txt_go.GetComponent<UILabel>();
		component2.text = string.Empty + (number + 1);
		component2 = down_txt_go.GetComponent<UILabel>();
		component2.text = string.Empty;
		heart_go.enabled = false;
		plus_go.enabled = false;
	}

	public void ShowPhoto(bool b)
	{
		StartCoroutine(ShowPhotoIE(b));
	}

	private IEnumerator ShowPhotoIE(bool b)
	{
		yield return new WaitForEndOfFrame();
		if (b && !string.IsNullOrEmpty(_friend.photo_Path))
		{
			avatar.material = null;
			avatar.mainTexture = friendTexture;
			avatar.shader = Shader.Find("Unlit/Transparent Colored");
			if (avatarCallback == null)
			{
				avatarCallback = OnPlayerInitialized;
			}
			_friend.GetFriendsTexture(avatarCallback);
			_friend.Refresh();
		}
	}

	private void OnPlayerInitialized(UserVO fr)
	{
		if ((bool)avatar)
		{
			avatar.mainTexture = fr.GetFriendsTexture();
		}
		if (avatarCallback != null)
		{
			_friend.RemoveListener(avatarCallback);
		}
	}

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
		avatar.transform.localScale = new Vector3((float)avatarSize * AppConfig.Instance.dialogsMulty, (float)avatarSize * AppConfig.Instance.dialogsMulty, 1f);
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
		FacebookController.Instance.InviteGivenFriend(_friend.user_id);
		heart_go.enabled = false;
		plus_go.enabled = false;
	}

	private void SendLife(ClickSenderEvent cse)
	{
		FacebookController.Instance.SendGift(_friend.user_id, AppConfig.Instance.GIFT_LIFE);
		heart_go.enabled = false;
		plus_go.enabled = false;
	}
}
