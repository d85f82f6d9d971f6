/*
 * Runs a draw deck that deals its top card into up to three face-up slots. buildMe builds the
 * cards through DeckCardsContainer, places the slots and deals the first card into slot 1. After
 * that, each click on the top card deals into slot 1 and into every opened slot while cards
 * remain. _selected_card_id indexes the top card and falls to -1 when the deck is empty. buildMe
 * must run first, because the other methods use the slot components and counter label it caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckBlitz:MonoBehaviour
{
	public GameObject deck_cards_container;
	public GameObject deck_highlight;
	public GameObject card_cont_pf;
	public GameObject deck_counter_txt_go;
	public GameObject deck_counter_go;
	public GameObject slot_go;
	public GameObject slot_2_go;
	public GameObject slot_3_go;
	public PopUpsControllerGame pop_ups_controller_game;

    public delegate void SendEvent ( NextCardEventArgs	event_data );
	public event SendEvent NextCardEv;

	public delegate void SendEvent_2 ( NextCardEventArgs	event_data );
	public event SendEvent_2 OpenCardReplaced;

	public delegate void SendEvent_3 (  );
	public event SendEvent_3 DeckFinished;

	/// <summary>
	/// min_depth is handed to the container as the depth of the bottom card; buildMe sets max_depth
	/// to the top of slot 3's depth range.
	/// </summary>
	public int min_depth;
	public int max_depth;

	private int _cards_quantity=5;
	private GameObject _c1;
	private bool _slot_2_opened;
	private bool _slot_3_opened;

	private List<Card> _cards;
	/// <summary>
	/// Index in _cards of the card on top of the deck, the only one with its collider enabled; -1
	/// means the deck is empty.
	/// </summary>
	private int _selected_card_id;
	private TweenPosition _tp;
	private SlotBlitz _slot_cs;
	private SlotBlitz _slot_2_cs;
	private SlotBlitz _slot_3_cs;
	private UILabel _deck_counter_txt;

	void Start()
	{
	}

	void Update()
	{
	}

	public void buildMe ( string[] cards_values,string gameplay_mode="puzzle")
	{
		_deck_counter_txt = deck_counter_txt_go.GetComponent<UILabel> ();
		_deck_counter_txt.text = string.Empty + cards_values.Length;
		_cards_quantity = cards_values.Length;
		// Cards stack with the last value on top, so dealing starts from the highest index.
		_selected_card_id = _cards_quantity-1;

		DeckCardsContainer	deck_cards_container_cs = deck_cards_container.GetComponent<DeckCardsContainer>();
		deck_cards_container_cs.min_depth = this.min_depth;
		_cards = deck_cards_container_cs.AddCards(cards_values,card_cont_pf);

		Card	card;
		for(int i=0;i<_cards_quantity;i++)
		{
			card = _cards[i];
			card.MouseClick += NextCard;
		}

		TurnHighlight(false);

		_slot_2_opened=false;
		_slot_3_opened=false;
		slot_go.transform.localPosition = new Vector3(75,0,0);
		_slot_cs = slot_go.GetComponent<SlotBlitz>();
		_slot_cs.Init(card_cont_pf);
		// Each slot draws above every deck card: its range starts at the container's highest depth
		// and spans 100 more.
		_slot_cs.min_depth = deck_cards_container_cs.max_depth;
        _slot_cs.max_depth = deck_cards_container_cs.max_depth + 100;
		slot_2_go.transform.localPosition = new Vector3(150,0,0);
		_slot_2_cs = slot_2_go.GetComponent<SlotBlitz>();
		_slot_2_cs.Init(card_cont_pf);
		_slot_2_cs.min_depth = deck_cards_container_cs.max_depth;
        _slot_2_cs.max_depth = deck_cards_container_cs.max_depth + 100;
		slot_3_go.transform.localPosition = new Vector3(225,0,0);
		_slot_3_cs = slot_3_go.GetComponent<SlotBlitz>();
		_slot_3_cs.Init(card_cont_pf);
		_slot_3_cs.min_depth = deck_cards_container_cs.max_depth;
        _slot_3_cs.max_depth = deck_cards_container_cs.max_depth + 100;

		// The top card goes straight into slot 1 without animation; e.g. with 5 values card 4 is
		// dealt, the counter shows 4 and card 3 becomes clickable.
		card = _cards[_selected_card_id];

		_slot_cs.AddCard(card.getFace(),card.getColor());
		BoxCollider	card_collider_cs = card.GetComponent<BoxCollider>();
		card_collider_cs.enabled=false;
		NGUITools.SetActive(card.gameObject,false);
		_selected_card_id--;
		_deck_counter_txt.text = string.Empty + (_selected_card_id+1);
		if(_selected_card_id > -1)
		{
			card = _cards[_selected_card_id];
			card_collider_cs = card.GetComponent<BoxCollider>();
			card_collider_cs.enabled=true;
		}

		this.max_depth = _slot_3_cs.max_depth;
	}

	private void NextCard(Card selected_card)
	{
		bool reset_series = true;
	
		pop_ups_controller_game.Audio_Source.PlayOneShot(pop_ups_controller_game.next_card_audio);

		// Slot 1 always takes a card. E.g. with two cards left and both extra slots open, slots 1
		// and 2 each get one, slot 3 keeps its card, and DeckFinished fires.
		this.NextCardCore(_slot_cs);
		
		if(_slot_2_opened && _selected_card_id>-1)
		{
			this.NextCardCore(_slot_2_cs);
		}
		
		if(_slot_3_opened && _selected_card_id>-1)
		{
			this.NextCardCore(_slot_3_cs);
		}

		if(_selected_card_id == -1 && DeckFinished != null)
		{
			DeckFinished();
		}
	
		NextCardEventArgs data = new NextCardEventArgs();
		data.cards_values = OpenCardsValues();
		data.check_missed_move = true;
		data.reset_series = reset_series;
		// Only a real card click asks for the missed-move check; a null caller turns it off.
		if(selected_card == null)
		{
			data.check_missed_move = false;
		}
		
		if ( this.NextCardEv != null ) this.NextCardEv ( data );
	}

	private void NextCardCore(SlotBlitz slot_blitz)
	{
		Card card = _cards[_selected_card_id];
		BoxCollider	card_collider_cs = card.GetComponent<BoxCollider>();
		card_collider_cs.enabled=false;
		// The start position is the card's offset from the slot, so the dealt card animates in
		// from its deck spot; e.g. slot 2 at (150,0,0) and a card at the origin give (-150,0,0).
		Vector3 card_start_position = -( slot_blitz.gameObject.transform.localPosition-card.transform.localPosition );
		slot_blitz.AddCardAndMove(card.getFace(),card.getColor(),card_start_position,0);
		NGUITools.SetActive(card.gameObject,false);
			
			_selected_card_id--;
		
			// The counter shows the cards left, one more than the new top index.
			_deck_counter_txt.text = string.Empty + (_selected_card_id+1);
			if(_selected_card_id > -1)
			{
				card = _cards[_selected_card_id];
				card_collider_cs = card.GetComponent<BoxCollider>();
				card_collider_cs.enabled=true;
			}
	}

	public void TurnHighlight(bool b)
	{
		NGUITools.SetActive(this.deck_highlight.gameObject,b);
	}

	public int CheckComparedCards(Card c)
	{
	    // Slots are checked in order 1, 2, 3, so the lowest open matching slot wins; 0 means no
	    // match.
	    int matched_slot = 0;
	    CardOperations cardops = new CardOperations();

		if(cardops.CompareCards(c.getFace(),_slot_cs.OpenCardFace()))
		{
			matched_slot = 1;
		}
		else if(_slot_2_opened && cardops.CompareCards(c.getFace(),_slot_2_cs.OpenCardFace()))
		{
			matched_slot = 2;
		}
		
		if(_slot_3_opened && matched_slot == 0 && cardops.CompareCards(c.getFace(),_slot_3_cs.OpenCardFace()) )
		{
			matched_slot = 3;
		}
		
		return matched_slot;
	}

	public Vector3 SlotLocalPosition(int slot_number)
	{
		// Any number other than 1 to 3 yields the zero vector.
		Vector3 position = new Vector3();
		if(slot_number == 1)
		{
			position = slot_go.transform.localPosition;
		}
		else if(slot_number == 2 )
		{
			position = slot_2_go.transform.localPosition;
		}
		else if(slot_number == 3 )
		{
			position = slot_3_go.transform.localPosition;
		}
		return position;
	}

	public void AddCardToSlot(Card c)
	{
		SlotBlitz slot_1_cs = this.slot_go.GetComponent<SlotBlitz>();
		slot_1_cs.AddCard(c.getFace(),c.getColor());
	}
	
	public void AddAndMoveCardToSlot(Card c,Vector3 start_position,int slot_id,int card_depth)
	{
		// Any slot_id other than 2 or 3 falls back to slot 1.
		SlotBlitz slot_cs = this.slot_go.GetComponent<SlotBlitz>();
		if(slot_id == 2)
		{
			slot_cs = this.slot_2_go.GetComponent<SlotBlitz>();
		}
		else if(slot_id == 3)
		{
			slot_cs = this.slot_3_go.GetComponent<SlotBlitz>();
		}
		slot_cs.AddCardAndMove(c.getFace(),c.getColor(),start_position,card_depth);
	}

	public void ExtraCards(string[] cards,int[] cards_colors)
	{
		DeckCardsContainer deck_cards_container_cs= deck_cards_container.GetComponent<DeckCardsContainer>();
		// The container inserts the new cards under the old ones at indices 0 to cards.Length-1,
		// so only those get the click handler here.
		_cards = deck_cards_container_cs.AddExtraCards(cards,cards_colors,_selected_card_id);
		Card	card;
		for(int i=0;i<cards.Length;i++)
		{
			card = _cards[i];
			card.MouseClick += NextCard;
		}
		
		if(_selected_card_id<0)
		{
			_deck_counter_txt.text = string.Empty + cards.Length;
		}
		else
		{
			// E.g. 2 cards left (top index 1) plus 3 extras shows 5 and moves the top index to 4;
			// on an empty deck 3 extras show 3 and give index 2.
			_deck_counter_txt.text = string.Empty + (cards.Length+_selected_card_id+1);
		}
		
		_selected_card_id = _selected_card_id+cards.Length;
	}

	public List<string> OpenCardsValues()
	{
		List<string> cards_values = new List<string>();
		cards_values.Add(_slot_cs.OpenCardFace());
		if(_slot_2_opened){
			cards_values.Add(_slot_2_cs.OpenCardFace());
		}
		if(_slot_3_opened){
			cards_values.Add(_slot_3_cs.OpenCardFace());
		}
		return cards_values;
	}

	public int NumberOfRemainingCards()
	{
		// This is the top index, one below the count on the counter, and -1 once the deck is
		// empty.
		return _selected_card_id; 
	}

	public void OpenSlot()
	{
		// Each call opens the next closed slot, slot 2 before slot 3, dealing into it if cards
		// remain; once both are open, a call only re-sends the open faces.
		if(!_slot_2_opened)
		{
			_slot_2_opened=true;
			if(_selected_card_id>-1)
			{
				this.NextCardCore(_slot_2_cs);
			}
		}
		else if(!_slot_3_opened)
			{
				_slot_3_opened=true;
				if(_selected_card_id>-1)
				{
					this.NextCardCore(_slot_3_cs);
				}
			}

		NextCardEventArgs data = new NextCardEventArgs();
		data.cards_values = OpenCardsValues();
		if ( this.OpenCardReplaced != null ) this.OpenCardReplaced ( data );
	}

	public void StartWithJoker()
	{
		_slot_cs.ChangeOpenCard(CardOperations.JOKER);
	}

	public void SetDepth(int my_depth)
	{
		// Only stores the value; buildMe passes it to the container when the deck is next built.
		this.min_depth = my_depth;
	}
}
