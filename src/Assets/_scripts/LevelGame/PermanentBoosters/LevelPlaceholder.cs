/*
 * Drives one level button on the level map. It shows the level number, a star count and a look for
 * new, normal or disabled levels, scales positions and the collider by
 * AppConfig.Instance.dialogsMulty, and raises MouseClick with level_id when tapped. Awake lays out
 * the label. OnEnable starts a coroutine that finishes the layout at the end of the frame and then
 * draws any stars stored earlier by ShowStars. For levels 2 and 3, while that level is the
 * player's max level, the coroutine also adds a tutorial arrow. ShowPhoto adds an avatar only
 * after one of the Look methods has set the mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelPlaceholder : MonoBehaviour 
{
	
	public UILabel ui_label;
	public UISprite background;
	public UISprite bottom;
	public UISprite starSprite;
	public GameObject arrow;
	public GameObject placeholderAnimation;
	
	[HideInInspector]
	public GameObject arrow_go;
	
	public GameObject avatarPlaceholder;	
	
	public int min_depth;
	public int max_depth;
	
	public int level_id;
	
	public AvatarPosition avatarPosition;
	
	public Transform tr;
	
	public delegate void SendClick(int level_id);
	public event SendClick MouseClick;

	private UITexture ui_texture;

	private string _mode;
	
	/// <summary>
	/// Set once ReinitPlaceholder has finished, so later enables skip the collider scaling and
	/// ShowStars draws straight away.
	/// </summary>
	private bool reInited = false;
	
	/// <summary>
	/// Holds the count passed to ShowStars so it can be drawn after the delayed reinit.
	/// </summary>
	private int stars;

	private bool scaledText = false;

	private void Awake()
	{
		reInited = false;

		ui_label.MakePixelPerfect();
		Vector3 lpos = ui_label.transform.localPosition;
		// Scales the label offset by the dialog multiplier, then centres it on x and places it at
		// z -2.
		lpos *= AppConfig.Instance.dialogsMulty;
		lpos.x = 0.0f;
		lpos.z = -2.0f;
		ui_label.transform.localPosition = lpos;


		// Applies the inspector level_id so the label text and scale match it.
		SetLevelId(this.level_id);
		ui_texture = null;

		// move buttom
		bottom.transform.localPosition *= AppConfig.Instance.dialogsMulty * 1.3f;
		
	}
	
	private void OnEnable()
	{
		StartCoroutine(ReinitPlaceholder());
	}
	
	
	private IEnumerator ReinitPlaceholder()
	{
		if(reInited)
		{
			yield break;
		}
		background.MakePixelPerfect();
		
		yield return new WaitForEndOfFrame();

		//change collider size
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
		boxCollider.size *= AppConfig.Instance.dialogsMulty;	

		reInited = true;
		ShowStars(this.stars);

		// The touch tutorial arrow appears only on level 2 or 3 while that level is the player's
		// highest, and only if no arrow exists yet.
		if((level_id == 2 && PlayerModel.Instance.player.max_level == 2) ||
		   (level_id == 3 && PlayerModel.Instance.player.max_level == 3)) 
		{		
			if(arrow_go == null)
			{
				yield return new WaitForEndOfFrame();

				arrow_go = NGUITools.AddChild(gameObject, arrow);
				arrow_go.transform.localPosition = new Vector3(0, 100 * AppConfig.Instance.dialogsMulty, 0);
				var tutManager = arrow_go.GetComponent<TutorialView>();
				tutManager.DressMe(TextUtil.Instance.GetText("Tutorial.Text.Touch", new string[0]), -1, gameObject, gameObject);
				NGUITools.SetActive(arrow_go, true);
				
			}
		}
	}
			
	void OnClick() {
		if (MouseClick != null) {
			MouseClick(level_id);

			// The arrow is removed only when a listener has handled the click.
			if(arrow_go != null)
			{
				Destroy(arrow_go);
			}
		}
	}
	
	public void Hide()
	{
		_mode = "hide";

		NGUITools.SetActive(gameObject, false);
	}
	
	public void SetLevelId(int id)
	{
		level_id = id;
		
		if(ui_label != null)
		{
			ui_label.text = level_id.ToString();
			ui_label.MakePixelPerfect();

			// Longer numbers shrink the label: four or more digits to 0.82 of its scale, three
			// digits to 0.94.
			if(level_id > 999)
			{
				ui_label.transform.localScale *= 0.82f;
			}
			else if(level_id > 99)
			{
				ui_label.transform.localScale *= 0.94f;
			}
		}
	}
	
	public void LookNew()
	{
		_mode = "new";
		background.spriteName = "level_new";
		
		bottom.spriteName = "level_new_bottom";
		bottom.MakePixelPerfect();
		
		GameObject go = NGUITools.AddChild(gameObject, placeholderAnimation);
		go.transform.localScale = new Vector3(2.6f,1.3f,1f);
		go.transform.localPosition -= new Vector3(3,0,0) * AppConfig.Instance.dialogsMulty;
	}
	
	public void LookNormal()
	{
		_mode = "normal";
		background.spriteName = "level_normal";

		bottom.MakePixelPerfect();
	}
	
	public void LookDisabled()
	{
		_mode = "disabled";
		background.spriteName = "level_disabled";
		background.alpha = 0.9f;
		
		bottom.spriteName = "level_disabled_bottom";
		bottom.alpha = 0.9f;
		
		ui_label.alpha = 0.8f;
		
		if(gameObject.activeInHierarchy)
		{
			
		}
	}
	
	public void HidePhoto()
	{

	}
	
	public void ShowPhoto(string photo_path, UserVO user)
	{

		// The mode is set only by Hide and the Look methods, so a hidden placeholder, or one that
		// was never styled, gets no avatar.
		if(_mode != "new" && _mode != "normal" && _mode != "disabled")
		{
			Debug.Log("[ShowPhoto] this._mode = "+this._mode+" is not allowed");
			return;
		}

		if(user != null) {

			GameObject avatar_go = NGUITools.AddChild(gameObject, avatarPlaceholder);
			LevelPlaceholderAvatar avatar = avatar_go.GetComponent<LevelPlaceholderAvatar>();
			avatar.levelPlaceholder = this;

			avatar.Init(photo_path, user);
		}
		else {
			Debug.Log("[ShowPhoto] user is null");
		}
	}
	
	public void ShowStars(int count)
	{
		this.stars = count;

		// Before the reinit coroutine has run, the count is only stored and drawn later.
		if(!reInited) 
		{
			return;
		}

		if(count == 1) {
			starSprite.spriteName = "star_1";
		}
		else if(count == 2) {
			starSprite.spriteName = "star_2";
		}
		else if(count == 3) { 
			starSprite.spriteName = "star_3";
		}
		else {
			NGUITools.SetActive(starSprite.gameObject, false);
		}
		

		starSprite.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		starSprite.MakePixelPerfect();
	}
	
	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
		// Reserves four depth values; for example, 10 gives the range 10 to 13.
		max_depth = min_depth + 3;
	}
}
