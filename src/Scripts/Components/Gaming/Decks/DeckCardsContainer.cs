/*
 * Creates and stacks the deck's card objects under this object and returns the list that DeckBlitz
 * indexes. AddCards must run first, since AddExtraCards reuses the prefab it saves; depths start
 * at min_depth and rise by 5 per card.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckCardsContainer : MonoBehaviour
{
	public int min_depth;
	public int max_depth;
	
	private GameObject	_card_cont_pf;
	private GameObject _card_go;
	private int _cards_quantity;
	private List<Card> _cards;
	private int _selected_card_id;

	public List<Card> AddCards(string[] cards_values, GameObject card_cont_pf)
	{
		_card_cont_pf = card_cont_pf;
		_cards_quantity = cards_values.Length;
		_cards = new List<Card>();
		_selected_card_id = this._cards_quantity-1;

		// If the see-deck boost is owned, faces are shown in uncover mode; otherwise they stay
		// hidden.
		ItemVO see_deck_item = AppModel.Instance.items_library[AppConfig.BOOST_SEE_DECK_CARDS];
		
		Card card_cs = null;
		
		for(int i=0;i<this._cards_quantity;i++)
		{
			_card_go = NGUITools.AddChild(this.gameObject,_card_cont_pf);
			_card_go.transform.localPosition = new Vector3(0,0,0);
			card_cs = _card_go.GetComponent<Card>();
			card_cs.killed=false;
			card_cs.AddCardFace(cards_values[i]);
			if(see_deck_item.quantity>0)
			{
				card_cs.ShowFace(true,false);
				card_cs.UncoverPartMode(true);
			}
			else
			{
				card_cs.ShowFace(false,true);
			}
			// A higher index draws on top; e.g. min_depth 10 gives depths 10, 15, 20 for three
			// cards.
			card_cs.SetDepth(i*5+this.min_depth);

			BoxCollider	card_collider_cs = card_cs.GetComponent<BoxCollider>();
			card_collider_cs.enabled=false;
			if(i==_selected_card_id)
			{
				card_collider_cs.enabled=true;
			}

			_cards.Add(card_cs);
			
		}
		
		// Taken from the last, topmost card, so DeckBlitz can put its slots above it.
		this.max_depth = card_cs.max_depth;

		return _cards;
	}

	public List<Card> AddExtraCards(string[] cards_values, int[] cards_colors, int prev_selected_id)
	{
		_cards_quantity = cards_values.Length;
		if(prev_selected_id<0)
		{
			this._selected_card_id = this._cards_quantity-1;
		}
		else
		{
			// New cards go under the existing ones, so the old top index shifts up by the number
			// added.
			this._selected_card_id = prev_selected_id+this._cards_quantity;
		}

		Card card_cs = null;

		ItemVO see_deck_item = AppModel.Instance.items_library[AppConfig.BOOST_SEE_DECK_CARDS];

		for(int i=0;i<this._cards_quantity;i++)
		{
			_card_go = NGUITools.AddChild(this.gameObject,_card_cont_pf);
			float local_x = -70*AppConfig.Instance.dialogsMulty;
			_card_go.transform.localPosition = new Vector3(local_x,0,0);
			TweenPosition tween_pos_compt = TweenPosition.Begin(_card_go,0.5f,new Vector3(0,0,0));
			// The first inserted card waits longest, so the cards slide in from the left one after
			// another.
			tween_pos_compt.delay= (this._cards_quantity-i)*0.05f;
			card_cs = _card_go.GetComponent<Card>();
			card_cs.killed = false;
			card_cs.AddCardFace(cards_values[i]);
			if(see_deck_item.quantity>0)
			{
				card_cs.ShowFace(true,false);
				card_cs.UncoverPartMode(true);
			}
			else
			{
				card_cs.ShowFace(false,true);
			}
			BoxCollider	card_collider_cs = card_cs.GetComponent<BoxCollider>();
			card_collider_cs.enabled=false;
			// This enables one of the new cards only when the deck was empty.
			if(i==_selected_card_id)
			{
				card_collider_cs.enabled=true;
			}

			this._cards.Insert(i,card_cs);
		}

		// Every card, dealt ones included, is re-depthed because the insertion shifted all
		// indices.
		for(int i=0;i<this._cards.Count;i++)
		{
			card_cs=this._cards[i];
			card_cs.SetDepth(i*5+this.min_depth);
		}

		this.max_depth = card_cs.max_depth;

		return _cards;
	}

	public void SetDepth(int my_depth)
	{
		this.min_depth = my_depth;
	}
}
