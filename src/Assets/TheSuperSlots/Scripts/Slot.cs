using System;
using System.Collections.Generic;
using UnityEngine;

public class Slot : MonoBehaviour {

	public  int    min_depth;
	public  int    max_depth;
	public GameObject      save_card_btn;
	public GameObject      slot_lock;

	private GameObject     _card_cont_pf;
	private	GameObject     _c1;
	private List<Card>     _cards;
	private bool           _save_card_mode;
	private Card 		   _saved_card;
	
	public delegate void SendEvent(GameEventArgs gea);
	private event SendEvent im;
	public event SendEvent SaveCardMove {
		add {
			im = (SendEvent)System.Delegate.Combine(im, value);
		}
		remove {
			im = (SendEvent)System.Delegate.Remove(im, value);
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
	
	public void SaveCardMode(bool b) {
		if ((b)&&(!_save_card_mode)) {
			_save_card_mode = true;
			NGUITools.SetActive(this.save_card_btn, true);
			
			ClickSender cs = save_card_btn.GetComponent<ClickSender>();
			cs.MouseClick += SaveCard;
			
			cs.SetLabel(TextUtil.Instance.GetText("booster_save_card"), string.Empty);
		}
	}
	
	public void ChangeOpenCard(string face) {
		Card c = _cards[_cards.Count - 1];
		c.ApplyFace(face);
	}
	
	void SaveCard(ClickSenderEvent cse) {
		NGUITools.SetActive(this.save_card_btn, false);
		
		ClickSender cs = save_card_btn.GetComponent<ClickSender>();
		cs.MouseClick -= SaveCard;
		
		_saved_card = _cards[_cards.Count - 1];
		_cards.RemoveAt(_cards.Count - 1);
		
		Vector3 b_scale = _saved_card.transform.localScale/2f;
		Vector3 b_pos = _saved_card.transform.localPosition;
		b_pos.x=-Screen.width*0.5f*AppConfig.Instance.pixelSize - 50*AppConfig.Instance.dialogsMulty;
		b_pos.y=b_pos.y+Screen.height/6*AppConfig.Instance.pixelSize;
		TweenScale a_scale = TweenScale.Begin(this._saved_card.gameObject, 0.5f, b_scale);
		TweenPosition a_pos = TweenPosition.Begin(this._saved_card.gameObject, 0.5f, b_pos);
		
		_saved_card.MouseClick += UseSavedCard;
		BoxCollider bc = _saved_card.gameObject.GetComponent<BoxCollider>();
		bc.enabled = true;
		
		if (im != null) {
			GameEventArgs gea = new GameEventArgs();
			gea.type = "save";
			im(gea);
		}
	}
	
	void UseSavedCard(Card c) {
		c.MouseClick -= UseSavedCard;
		
		BoxCollider bc = c.gameObject.GetComponent<BoxCollider>();
		bc.enabled = false;
		
		c.SetDepth(min_depth + _cards.Count*5);
		
		Vector3 b_scale = c.transform.localScale*2.0f;
		TweenScale b_scale2 = TweenScale.Begin(this._saved_card.gameObject, 0.5f, b_scale);
		TweenPosition b_pos = TweenPosition.Begin(c.gameObject, 0.5f, new Vector3(0,0, 0));
		
		_cards.Add(c);
		
		if (im != null) {
			GameEventArgs gea = new GameEventArgs();
			gea.type = "use";
			im(gea);
		}
	}
	
	public void AddCard(string face, int color) {
		if (this.slot_lock != null) {
			NGUITools.SetActive(this.slot_lock, false);
		}
		_c1 = NGUITools.AddChild(this.gameObject, _card_cont_pf);
		Card c1 = _c1.GetComponent<Card>();
		c1.AddCardFace(face);
		c1.ShowFace(true, false);
		c1.ApplyColor(color);
		
		c1.SetDepth(min_depth + _cards.Count*5);
		
		BoxCollider bc = c1.GetComponent<BoxCollider>();
		bc.enabled = false;
		
		_cards.Add(c1);
	}

	public void AddCardAndMove(string face, int color, Vector3 start_position, int card_depth = 0)
	{
		if (this.slot_lock != null)
		{
			NGUITools.SetActive(this.slot_lock, false);
		}

		_c1 = NGUITools.AddChild(this.gameObject, _card_cont_pf);
		Card c1 = _c1.GetComponent<Card>();
		c1.AddCardFace(face);
		c1.ShowFace(true, false);
		c1.ApplyColor(color);
		if (card_depth == 0)
		{
			c1.SetDepth(min_depth + _cards.Count * 5);
			c1.min_depth = min_depth + _cards.Count * 5;
		}
		else
		{
			c1.SetDepth(card_depth);
			c1.min_depth = min_depth + _cards.Count * 5;
		}
		
		BoxCollider bc = c1.GetComponent<BoxCollider>();
		bc.enabled = false;
		
		_cards.Add(c1);

		TweenPosition tween = c1.gameObject.GetComponent<TweenPosition>();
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
			card.SetDepth(card.min_depth);
		}
	}
	
	public string OpenCardFace() {
		string face = string.Empty;
		try {
			Card c = _cards[_cards.Count - 1];
			face = c.getFace();
		} catch(Exception e) {
			Debug.LogError("[OpenCardFace] ERROR! " + e.Message);
		}
		return face;
	}
	
	public Card OpenCard() {
		Card c = _cards[_cards.Count - 1];
		return c;
	}
	
	public void DoublePlayCard() {
		GameObject c = _cards[_cards.Count - 1].gameObject;
		_cards.RemoveAt(_cards.Count - 1);
		TweenPosition a = TweenPosition.Begin(c, 0.3f, new Vector3(50*AppConfig.Instance.dialogsMulty, 10*AppConfig.Instance.dialogsMulty, 0));
		a.onFinished += DoublePlayTweenCompletedMY;
		TweenRotation b = TweenRotation.Begin(c, 0.3f, Quaternion.Euler(new Vector3(0, 0, -150)));
	}
	private void DoublePlayTweenCompleted(UITweener ui_tween) {
		Destroy(ui_tween.gameObject);
	}
	private void DoublePlayTweenCompletedMY(UITweener ui_tween) {
		TweenPosition a = TweenPosition.Begin(ui_tween.gameObject, 0.5f, new Vector3(100, -300, 0));
		a.onFinished += DoublePlayTweenCompletedMY2;
		TweenRotation b = TweenRotation.Begin(ui_tween.gameObject, 0.5f, Quaternion.Euler(new Vector3(0, 0, -150)));
	}
	private void DoublePlayTweenCompletedMY2(UITweener ui_tween) {
		Destroy(ui_tween.gameObject);
	}
	
	public void UndoMove() {
		GameObject c = _cards[_cards.Count - 1].gameObject;
		_cards.RemoveAt(_cards.Count - 1);
		Destroy(c);
	}
	
	public int OpenCardsQuantity() {
		return _cards.Count;
	}
	
	public void SetDepth(int my_depth) {
	}
}
