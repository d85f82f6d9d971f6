/*
 * Manages a slot holding a stack of cards cloned from a prefab; the last entry in _cards is the
 * open card. Init must run before any card is added, because it creates the list. Each new card is
 * drawn 5 depth units above the one below it. In save-card mode, the button takes the open card
 * off the stack and parks it, shrunk, at the left edge. Clicking the parked card returns it to the
 * stack. Saving raises SaveCardMove with "save", and returning raises it with "use".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Slot : MonoBehaviour {

	public  int    min_depth;
	public  int    max_depth;
	public GameObject      save_card_btn;
	public GameObject      slot_lock;

	private GameObject     _card_cont_pf;
	private	GameObject     _card_go;
	private List<Card>     _cards;
	private bool           _save_card_mode;
	private Card 		   _saved_card;
	
	public delegate void SendEvent(GameEventArgs gea);
	private event SendEvent saveCardMove;
	/// <summary>
	/// The explicit accessors combine and remove handlers on the private delegate.
	/// </summary>
	public event SendEvent SaveCardMove {
		add {
			saveCardMove = (SendEvent)System.Delegate.Combine(saveCardMove, value);
		}
		remove {
			saveCardMove = (SendEvent)System.Delegate.Remove(saveCardMove, value);
		}
	}
	
	public void Init(GameObject card_cont_pf) {
		this._card_cont_pf = card_cont_pf;
		this._cards = new List<Card>();
		if (save_card_btn != null) {
			NGUITools.SetActive(this.save_card_btn, false);
		}
		_save_card_mode = false;
	}
	
	public void SaveCardMode(bool on) {
		// Only switching on has an effect, and _save_card_mode stays true until Init runs again.
		// The button therefore appears and subscribes SaveCard at most once per Init.
		if ((on)&&(!_save_card_mode)) {
			_save_card_mode = true;
			NGUITools.SetActive(this.save_card_btn, true);
			
			ClickSender cs = save_card_btn.GetComponent<ClickSender>();
			cs.MouseClick += SaveCard;
			
			cs.SetLabel(TextUtil.Instance.GetText("booster_save_card"), string.Empty);
		}
	}
	
	public void ChangeOpenCard(string face) {
		_cards[_cards.Count - 1].ApplyFace(face);
	}
	
	void SaveCard(ClickSenderEvent cse) {
		NGUITools.SetActive(this.save_card_btn, false);
		
		ClickSender cs = save_card_btn.GetComponent<ClickSender>();
		cs.MouseClick -= SaveCard;
		
		// The open card leaves the stack here, so OpenCard now returns the card beneath it.
		_saved_card = _cards[_cards.Count - 1];
		_cards.RemoveAt(_cards.Count - 1);
		
		Vector3 saved_scale = _saved_card.transform.localScale/2f;
		Vector3 saved_pos = _saved_card.transform.localPosition;
		// The card is parked past the left screen edge. With width 1280, pixelSize 1 and
		// dialogsMulty 1, x = -640 - 50 = -690. Screen.height/6 is integer division, so a height
		// of 1000 raises y by 166.
		saved_pos.x=-Screen.width*0.5f*AppConfig.Instance.pixelSize - 50*AppConfig.Instance.dialogsMulty;
		saved_pos.y=saved_pos.y+Screen.height/6*AppConfig.Instance.pixelSize;
		TweenScale.Begin(this._saved_card.gameObject, 0.5f, saved_scale);
		TweenPosition.Begin(this._saved_card.gameObject, 0.5f, saved_pos);
		
		_saved_card.MouseClick += UseSavedCard;
		BoxCollider bc = _saved_card.gameObject.GetComponent<BoxCollider>();
		// The collider is enabled so that clicking the parked card calls UseSavedCard.
		bc.enabled = true;
		
		if (saveCardMove != null) {
			GameEventArgs gea = new GameEventArgs();
			gea.type = "save";
			saveCardMove(gea);
		}
	}
	
	void UseSavedCard(Card c) {
		c.MouseClick -= UseSavedCard;
		
		BoxCollider bc = c.gameObject.GetComponent<BoxCollider>();
		bc.enabled = false;
		
		// The returning card goes above the current stack: with min_depth 10 and 3 cards, its
		// depth is 25.
		c.SetDepth(min_depth + _cards.Count*5);
		
		Vector3 slot_scale = c.transform.localScale*2.0f;
		TweenScale.Begin(this._saved_card.gameObject, 0.5f, slot_scale);
		TweenPosition.Begin(c.gameObject, 0.5f, new Vector3(0,0, 0));
		
		_cards.Add(c);
		
		if (saveCardMove != null) {
			GameEventArgs gea = new GameEventArgs();
			gea.type = "use";
			saveCardMove(gea);
		}
	}
	
	public void AddCard(string face, int color) {
		if (this.slot_lock != null) {
			NGUITools.SetActive(this.slot_lock, false);
		}
		_card_go = NGUITools.AddChild(this.gameObject, _card_cont_pf);
		Card card = _card_go.GetComponent<Card>();
		card.AddCardFace(face);
		card.ShowFace(true, false);
		card.ApplyColor(color);
		
		// The depth grows by 5 per card below: the third card added with min_depth 10 gets 20.
		card.SetDepth(min_depth + _cards.Count*5);
		
		BoxCollider bc = card.GetComponent<BoxCollider>();
		// The collider is disabled so that stacked cards do not receive clicks.
		bc.enabled = false;
		
		_cards.Add(card);
	}

	public void AddCardAndMove(string face, int color, Vector3 start_position, int card_depth = 0)
	{
		if (this.slot_lock != null)
		{
			NGUITools.SetActive(this.slot_lock, false);
		}

		_card_go = NGUITools.AddChild(this.gameObject, _card_cont_pf);
		Card card = _card_go.GetComponent<Card>();
		card.AddCardFace(face);
		card.ShowFace(true, false);
		card.ApplyColor(color);
		// A card_depth of 0 means the stack depth is used. Otherwise the card is drawn at
		// card_depth during its flight, and min_depth keeps the stack depth for
		// OnFinishedTransitionIn to restore.
		if (card_depth == 0)
		{
			card.SetDepth(min_depth + _cards.Count * 5);
			card.min_depth = min_depth + _cards.Count * 5;
		}
		else
		{
			card.SetDepth(card_depth);
			card.min_depth = min_depth + _cards.Count * 5;
		}
		
		BoxCollider bc = card.GetComponent<BoxCollider>();
		bc.enabled = false;
		
		_cards.Add(card);

		TweenPosition tween = card.gameObject.GetComponent<TweenPosition>();
		// The card flies from start_position to the slot origin over 0.3 seconds. Without a
		// TweenPosition, the finish handler gets null and the depth is not reset.
		if (tween != null) {
			tween.duration = 0.3f;
			tween.from = start_position;
			tween.to = new Vector3(0, 0, 0);
			tween.onFinished += OnFinishedTransitionIn;

			tween.Reset();
			tween.enabled = true;
		} else {
			OnFinishedTransitionIn(null);
		}
	}

	public virtual void OnFinishedTransitionIn(UITweener tween) {
		if (tween != null) {
			tween.onFinished -= OnFinishedTransitionIn;
			Card card = tween.gameObject.GetComponent<Card>();
			// The stack depth is restored once the flight ends, so the card sits in its proper
			// layer.
			card.SetDepth(card.min_depth);
		}
	}
	
	public string OpenCardFace() {
		string face = string.Empty;
		try {
			// On an empty stack the indexer throws; the error is logged and an empty face is
			// returned.
			Card c = _cards[_cards.Count - 1];
			face = c.getFace();
		} catch(Exception e) {
			Debug.LogError("[OpenCardFace] ERROR! " + e.Message);
		}
		return face;
	}
	
	public Card OpenCard() {
		// Unlike OpenCardFace, this throws when the stack is empty.
		return _cards[_cards.Count - 1];
	}
	
	public void DoublePlayCard() {
		// The card leaves the stack at once. It is then animated in two stages: a short move and
		// tilt over 0.3 seconds, then a 0.5-second move to (100,-300), after which it is
		// destroyed.
		GameObject card_go = _cards[_cards.Count - 1].gameObject;
		_cards.RemoveAt(_cards.Count - 1);
		TweenPosition tween = TweenPosition.Begin(card_go, 0.3f, new Vector3(50*AppConfig.Instance.dialogsMulty, 10*AppConfig.Instance.dialogsMulty, 0));
		tween.onFinished += DoublePlayFirstTweenCompleted;
		TweenRotation.Begin(card_go, 0.3f, Quaternion.Euler(new Vector3(0, 0, -150)));
	}
	private void DoublePlayTweenCompleted(UITweener ui_tween) {
		Destroy(ui_tween.gameObject);
	}
	private void DoublePlayFirstTweenCompleted(UITweener ui_tween) {
		TweenPosition tween = TweenPosition.Begin(ui_tween.gameObject, 0.5f, new Vector3(100, -300, 0));
		tween.onFinished += DoublePlaySecondTweenCompleted;
		TweenRotation.Begin(ui_tween.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, -150)));
	}
	private void DoublePlaySecondTweenCompleted(UITweener ui_tween) {
		Destroy(ui_tween.gameObject);
	}
	
	public void UndoMove() {
		// The open card is destroyed at once, with no animation.
		GameObject c = _cards[_cards.Count - 1].gameObject;
		_cards.RemoveAt(_cards.Count - 1);
		Destroy(c);
	}
	
	public int OpenCardsQuantity() {
		// A parked saved card is not counted until it is returned.
		return _cards.Count;
	}
	
	public void SetDepth(int my_depth) {
	}
}
