/*
 * Keeps a pile of face-up, click-disabled cards, and the last card added is the open one that the
 * query and change methods read. Init must run before any add, since it stores the card prefab and
 * creates the list. Each add clones the prefab under this object and stacks it 5 depth units above
 * the cards already there, optionally flying it in with a position tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotBlitz : MonoBehaviour
{
  public int min_depth;
  public int max_depth;

  GameObject _card_cont_pf;
  GameObject _card_go;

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
    _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
    Card c = _card_go.GetComponent<Card>();
    c.AddCardFace(face);
    c.ShowFace(true, false);
    c.ApplyColor(color);
    // Depth climbs 5 per card already in the pile: with min_depth 100 and three cards present, the
    // new card gets 115 and draws above them.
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
    _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
    Card c = _card_go.GetComponent<Card>();
    c.AddCardFace(face);
    c.ShowFace(true, false);
    c.ApplyColor(color);
    if (card_depth == 0)
    {
      // A card_depth of 0 means no override; a nonzero value is used only during the flight, while
      // min_depth keeps the pile slot that OnFinishedTransitionIn restores.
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

    TweenPosition tp = c.gameObject.GetComponent<TweenPosition>();
    if (tp != null)
    {
      tp.duration = 0.3f;
      tp.from = start_position;
      tp.to = new Vector3(0, 0, 0);
      tp.onFinished += OnFinishedTransitionIn;
      tp.Reset();
      tp.enabled = true;
    }
    else
    {
      // No tween means no flight; the null argument makes the handler skip its work, leaving the
      // depth set above.
      OnFinishedTransitionIn(null);
    }
  }

  public virtual void OnFinishedTransitionIn(UITweener tween)
  {
    if (tween != null)
    {
      tween.onFinished -= OnFinishedTransitionIn;

      Card card = tween.gameObject.GetComponent<Card>();
      card.SetDepth(card.min_depth);
    }
  }

  //---------------------------------
  // OPEN CARD VALUE
  //---------------------------------
  public string OpenCardFace()
  {
    // The last list entry is the open card, so an empty pile throws.
    return _cards[_cards.Count - 1].getFace();
  }

  //---------------------------------
  // OPEN CARD
  //---------------------------------
  public Card OpenCard()
  {
    return _cards[_cards.Count - 1];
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
    Card card = _cards[_cards.Count - 1];
    card.ApplyFace(face);
  }

  //---------------------------------
  // SET DEPTH
  //---------------------------------
  public void SetDepth(int my_depth)
  {

  }
}
