using UnityEngine;

// LevelScene: a friend's ferry that Game sends up from under the screen when the deck runs low (AppConfig.FRIEND_HELPER).
// A click on it gives the level's friend-helper cards to the deck; then it sails away.
public class FerryFriendHelper : MonoBehaviour
{
	public Deck deck;

	private const float RISE = 300f;
	private bool _helped = false;

	void Start()
	{
		TweenPosition.Begin(gameObject, 1f, transform.localPosition + new Vector3(0f, RISE * AppConfig.Instance.dialogsMulty, 0f));

		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.MouseClick += Help;
	}

	private void Help(ClickSenderEvent cse)
	{
		if (_helped)
		{
			return;
		}
		_helped = true;

		FriendHelperVO helper = AppConfig.Instance.FRIEND_HELPER[LevelModel.Instance.current_level];
		CardOperations card_operations = new CardOperations();
		deck.ExtraCards(card_operations.generateRandomFaces(helper.cards_add), card_operations.generateRandomColors(helper.cards_add));

		TweenPosition tp = TweenPosition.Begin(gameObject, 1f, transform.localPosition - new Vector3(0f, RISE * AppConfig.Instance.dialogsMulty, 0f));
		tp.onFinished = SailedAway;
	}

	private void SailedAway(UITweener tween)
	{
		Destroy(gameObject);
	}
}
