/*
 * One selectable row in a friend-invite list. ShowUser sets the name, the id and the photo URL,
 * then starts an avatar download into a UITexture that is created on the first call and reused
 * afterward. Clicking toggles the check mark, and SelectMe(bool) sets it directly. The click
 * handler is attached in OnEnable and detached in OnDisable, so repeated enable cycles keep a
 * single subscription.
 */
using System.Collections;
using UnityEngine;

public class FriendInviteSlot : MonoBehaviour
{
	public GameObject name_txt_go;

	public GameObject check_mark_go;

	public string user_id;

	private bool _is_selected;

	private string _imageURL;

	private UITexture ui_texture;

	public bool Is_selected
	{
		get
		{
			return _is_selected;
		}
	}

	private void OnEnable()
	{
		ClickSender clickSender = base.gameObject.GetComponent<ClickSender>();
		clickSender.MouseClick += SelectMe;
	}

	/// <summary>
	/// Click handler: flips the selection and shows the check mark to match.
	/// </summary>
	private void SelectMe(ClickSenderEvent cse)
	{
		_is_selected = !_is_selected;
		NGUITools.SetActive(check_mark_go, _is_selected);
	}

	/// <summary>
	/// Explicit overload for setting the selection from code, such as select-all, without toggling.
	/// </summary>
	public void SelectMe(bool selected)
	{
		_is_selected = selected;
		NGUITools.SetActive(check_mark_go, selected);
	}

	public void ShowUser(string user_name, string photo_url, string friend_id)
	{
		UILabel nameLabel = name_txt_go.GetComponent<UILabel>();
		nameLabel.text = user_name;
		user_id = friend_id;
		_imageURL = photo_url;
		// The widget and its material are created once per slot, and later ShowUser calls reuse
		// them.
		if (ui_texture == null)
		{
			ui_texture = NGUITools.AddWidget<UITexture>(base.gameObject);
			ui_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		}
		ui_texture.transform.localPosition = new Vector3(0f, 0f, -1f);
		ui_texture.transform.localScale = new Vector3(46f, 46f, 0f);
		StartCoroutine(LoadImage());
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
				// The texture is applied only when the download had no error and both sides exceed
				// 10 pixels. Otherwise the previous texture stays.
				if (loadingImage.error == null && loadingImage.texture.width > 10 && loadingImage.texture.height > 10)
				{
					ui_texture.material.mainTexture = loadingImage.texture;
					int width = ui_texture.material.mainTexture.width;
					int height = ui_texture.material.mainTexture.height;
					// Crops to a centered-size square by scaling the texture's longer side. For
					// example, 200x100 gives side 100, height equals side, so the scale is (0.5,
					// 1).
					float side = Mathf.Min(width, height);
					if (height == side)
					{
						ui_texture.material.mainTextureScale = new Vector2(side / width, 1f);
					}
					else
					{
						ui_texture.material.mainTextureScale = new Vector2(1f, side / height);
					}
				}
				loadingImage.Dispose();
				loadingImage = null;
			}
		}
		yield return 0;
	}

	private void OnDisable()
	{
		ClickSender clickSender = base.gameObject.GetComponent<ClickSender>();
		clickSender.MouseClick -= SelectMe;
	}
}
