using UnityEngine;
using System.Collections.Generic;

public class SlotBlitz : MonoBehaviour
{
  public int min_depth;
  public int max_depth;

  GameObject _card_cont_pf;
  GameObject _c1;

  List<Card> _cards;

  //---------------------------------
  // INIT
  //---------------------------------
  public void Init(GameObject card_cont_pf)
  {
    _card_cont_pf = card_cont_pf;
    _cards = new List<Card>();
  }

  //---------------------------------
  // ADD CARD
  //---------------------------------
  public void AddCard(string face, int color)
  {
    _c1 = NGUITools.AddChild(gameObject, _card_cont_pf);
    Card c = _c1.GetComponent<Card>();
    c.AddCardFace(face);
    c.ShowFace(true, false);
    c.ApplyColor(color);
    c.SetDepth(min_depth+(_cards.Count*5));
    BoxCollider bc = c.GetComponent<BoxCollider>();
    bc.enabled = false;

    _cards.Add(c);
  }

  //---------------------------------
  // ADD CARD AND MOVE
  //---------------------------------
  public void AddCardAndMove(string face, int color, Vector3 start_position, int card_depth = 0)
  {
    _c1 = NGUITools.AddChild(gameObject, _card_cont_pf);
    Card c = _c1.GetComponent<Card>();
    c.AddCardFace(face);
    c.ShowFace(true, false);
    c.ApplyColor(color);
    if (card_depth == 0)
    {
      c.SetDepth(min_depth + (_cards.Count * 5));
      c.min_depth = min_depth + (_cards.Count * 5);
    }
    else
    {
      c.SetDepth(card_depth);
      c.min_depth = min_depth + (_cards.Count * 5);
    }
    BoxCollider bc = c.GetComponent<BoxCollider>();
    bc.enabled = false;

    _cards.Add(c);

    TweenPosition to1 = c.gameObject.GetComponent<TweenPosition>();
    if (to1 != null)
    {
      to1.duration = 0.3f;
      to1.from = start_position;
      to1.to = new Vector3(0, 0, 0);
      to1.onFinished += OnFinishedTransitionIn;
      to1.Reset();
      to1.enabled = true;
    }
    else
    {
      OnFinishedTransitionIn(null);
    }
  }

  public virtual void OnFinishedTransitionIn(UITweener tween)
  {
    if (tween != null)
    {
      tween.onFinished -= OnFinishedTransitionIn;

      Card c1 = tween.gameObject.GetComponent<Card>();
      c1.SetDepth(c1.min_depth);
    }
  }

  //---------------------------------
  // OPEN CARD VALUE
  //---------------------------------
  public string OpenCardFace()
  {
    string ret;
    Card c1 = _cards[_cards.Count - 1];
    ret = c1.getFace();
    return ret;
  }

  //---------------------------------
  // OPEN CARD
  //---------------------------------
  public Card OpenCard()
  {
    Card c1 = _cards[_cards.Count - 1];
    return c1;
  }

  //---------------------------------
  // OPEN CARDS QUANTITY
  //---------------------------------
  public int OpenCardsQuantity()
  {
    return _cards.Count;
  }

  //---------------------------------
  // CHANGE OPEN CARD
  //---------------------------------
  public void ChangeOpenCard(string face)
  {
    Card c1 = _cards[_cards.Count - 1];
    c1.ApplyFace(face);
  }

  //---------------------------------
  // SET DEPTH
  //---------------------------------
  public void SetDepth(int my_depth)
  {

  }
}
