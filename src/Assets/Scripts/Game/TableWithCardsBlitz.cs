/*
 * Builds a Blitz card table through a TableCardsContainerBlitz and forwards each card click as
 * CardSelected. It plays a staggered deal animation once and answers game-state queries by
 * delegating to the container. BuildMe must run first, because every other method uses the
 * container it fetches. Depth set before BuildMe is passed on to the container one level higher.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableWithCardsBlitz : MonoBehaviour
{
	public GameObject table_cards_container;
	public GameObject card_cont_pf;
	public GameObject hud_game;
	public delegate void SendEvent(Card this_card);
	public event SendEvent CardSelected;
	
	public int min_depth;
	public int max_depth;
	
	TableCardsContainerBlitz _tcc_cs;
	int _cards_quantity = 5;
	Card[] _cards;
	List<CardProperties> _cards_properties;
	bool _start_animation_finished;
	
	public void BuildMe(string[] faces)
	{
		_start_animation_finished = false;
		
		_cards_quantity = faces.Length;
		_tcc_cs = table_cards_container.GetComponent<TableCardsContainerBlitz>();
		// Cards are placed one depth step above the table's own minimum, and the container's
		// resulting max depth is read back afterwards.
		_tcc_cs.min_depth = min_depth + 1;
		_tcc_cs.AddCards(faces, card_cont_pf);
		Card card;
		//для каждой карты
		for(int i = 0; i < _cards_quantity; i++)
		{
			card = _tcc_cs.GetCard(i);
			// Each card's click is routed through SelectedCard, so listeners only subscribe to
			// this table.
			card.MouseClick += new Card.SendClick(SelectedCard);
		}
		max_depth = _tcc_cs.max_depth;
	}
	
	public void ShowCardsAnimation()
	{
		// The level is paused on every call, even when the animation has already played.
		LevelModel.Instance.PauseLevel(true);
		//если анимация ещё не прошла
		if(!_start_animation_finished)
		{
			// With a table duration of 2.0 s, a single-card duration of 0.5 s and 5 cards, the
			// interval is 0.3 s, so card i starts at 0.3 × i.
			float interval = 
				(AppConfig.Instance.Start_table_animation_duration - 
				AppConfig.Instance.Start_single_card_animation_duration) / 
				_tcc_cs.CardsQuantity();
			for (int i = 0; i < _cards_quantity; i++)
			{
				// Only the last card is started with the flag set to true.
				if(i == _cards_quantity - 1)
				{
					_tcc_cs.GetCard(i).StartAnimation(interval * i, true);
				} else {
					_tcc_cs.GetCard(i).StartAnimation(interval * i, false);
				}
			}
		}
		// Set unconditionally, so a second call never replays the animation.
		_start_animation_finished = true;
	}
	
	void SelectedCard(Card selected_card)
	{
		if (CardSelected != null) 
		{
			// Send event
			CardSelected(selected_card);
		}
	}
	
	public void UncoverNextCard(int card_id)
	{
		Card card = _tcc_cs.GetCard(card_id);
		card.UncoverCard();
	}
	
	public bool CheckGameOver()
	{
		return _tcc_cs.CheckGameOver();
	}
	
	public bool CheckMissedMove(string card_face)
	{
		return false;
	}
	
	/// <summary>
	/// Returns true on the first activated visible card that CompareCards matches against any open
	/// value, and an empty open list yields false.
	/// </summary>
	public bool CheckMovePossibility(List<string> open_cards_values)
	{
		
		string open_value;
		bool card_value_to_another;
		CardOperations card_operations = new CardOperations();
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for(int i = 0; i < open_cards_values.Count; i++)
		{
			open_value = open_cards_values[i];
			for (int j = 0; j < visible_cards.Count; j++)
			{
				if(visible_cards[j].activated)
				{
					card_value_to_another = card_operations.CompareCards(open_value, visible_cards[j].getFace());
					if(card_value_to_another == true)
						return true;
				}
			}
		}
		return false;
	}
	
	public List<Card> AddExplosivesHorizontal()
	{
		// Gathers every card that is activated and not killed.
		List<Card> line_enabled = new List<Card>();
		Card[] cards = _tcc_cs.Cards();

		for (int i = 0; i < cards.Length; i++) 
		{
			Card card = cards[i];
			if (card.killed) continue;
			if (card.activated) 
			{
				line_enabled.Add(card);
			}
		}
		
		// The copy returns a new list that holds the same cards.
		List<Card> selected = new List<Card>();
		for (int i = 0; i < line_enabled.Count; i++) 
		{
			Card card = line_enabled[i];
			selected.Add(card);
		}
		return selected;
	}
	
	public List<Card> AddExplosivesVertical()
	{
		return _tcc_cs.GetCardsLine(-1);
	}
	
	/// <summary>
	/// Switches key mode off on every card in the container's key_cards list.
	/// </summary>
	public void DisableKeyCards()
	{
		
		for (int i = 0; i < _tcc_cs.key_cards.Count; i++)
		{
			Card card = _tcc_cs.key_cards[i];
			card.KeyMode(false);
		}
	}
	
	public bool CheckTimeLine()
	{
		return _tcc_cs.CheckTimeLine();
	}
	
	public int RemainingCards()
	{
		return _tcc_cs.RemainingCards();
	}
	
	public void PointsAnim(Card c, double points)
	{
	}
	
	public bool Start_animation_finished
	{
		get
		{
			return _start_animation_finished;
		}
	}
	
	/// <summary>
	/// Stores the depth only, and it takes effect on the next BuildMe.
	/// </summary>
	public void SetDepth(int my_depth)
	{
		min_depth = my_depth;
	}
}
