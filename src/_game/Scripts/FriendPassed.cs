using UnityEngine;

// The "friendpassed" pop-up that Result.CloseMe shows when the won level has taken the player one level above a friend:
// the friend's name and photo, Share (the share dialog and the Open Graph post) and Close, which go on as the result does.
public class FriendPassed : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public UILabel name_label;
	public UITexture avatar;
	public GameObject share_btn;
	public GameObject close_btn;

	PopUpsControllerGame _pop_ups_controller;
	Result _result;
	UserVO _friend;

	void Start()
	{
		ClickSender cs = share_btn.GetComponent<ClickSender>();
		cs.SetLabel(TextUtil.Instance.GetText("btn_share"));
		cs.MouseClick += Share;

		cs = close_btn.GetComponent<ClickSender>();
		cs.MouseClick += CloseMe;
	}

	// Handed on by the pop-up controller: the event's clicked object is the result that found the passed friend.
	void SetEvent(ClickSenderEvent cse)
	{
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
		_result = cse.clicked_game_object.GetComponent<Result>();
		_friend = _result.passedFriend;
		name_label.text = _friend.FirstName();
		if (!string.IsNullOrEmpty(_friend.photo_Path))
		{
			_friend.GetFriendsTexture(OnAvatar);
			_friend.Refresh();
		}
	}

	void OnAvatar(UserVO friend)
	{
		avatar.mainTexture = friend.GetFriendsTexture();
		friend.RemoveListener(OnAvatar);
	}

	void Share(ClickSenderEvent cse)
	{
		int level = LevelModel.Instance.level.number;
		FacebookController.Instance.PostFriendPassed(level.ToString(), _friend.user_id);
		FacebookController.Instance.DoFriendPassedCall(_friend.user_id, level);
		CloseMe(cse);
	}

	// Goes on as the result does when no friend is passed.
	void CloseMe(ClickSenderEvent cse)
	{
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		NGUITools.SetActive(gameObject, false);
		_result.GoOn();
	}
}
