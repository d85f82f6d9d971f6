/*
 * Manages the draw pile of a card game and the open slots that drawn cards land in. buildMe turns
 * an array of face strings into card objects and deals the top one face-up into slot_1. After
 * that, _selected_card_id indexes the next drawable card, counting down to -1 as the pile empties.
 * Each kind of play pushes a tag onto _moves_history, and UndoMove pops the last tag to reverse
 * that step. In puzzle mode draws go to slot_1 only; in blitz mode they also fill slots 2 and 3
 * once OpenSlot has opened them. Listeners learn of draws, replaced open cards, an empty pile and
 * undone wild cards through the four events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Deck: MonoBehaviour
{
    /// <summary>
    /// Raised after a pile draw, by NextCard in puzzle mode and by NextCardBlitz otherwise.
    /// </summary>
    public event SendEvent NextCardEv;
    /// <summary>
    /// Raised when the open card changes without a pile draw: from OpenSlot, a successful joker
    /// play in NextCardJoker, and NextCardWild.
    /// </summary>
    public event SendEvent_2 OpenCardReplaced;
    /// <summary>
    /// Raised when the pile index reaches -1, from NextCard, NextCardBlitz or RemoveCards.
    /// </summary>
    public event SendEvent_3 DeckFinished;
    /// <summary>
    /// Raised only by UndoMove for a "wild_card" move, carrying slot_1's open card before that slot
    /// is undone.
    /// </summary>
    public event SendEvent_4 WildCardCollected;
	
    public Game game;
    public GameObject flying_points_pf;
    public GameObject deck_cards_container;
    public GameObject joker_container;
    public GameObject card_cont_pf;
    public GameObject deck_counter_txt_go;
    public GameObject deck_counter_go;
    public Slot slot_1;
    public Slot slot_2; //blitz
    public Slot slot_3; //blitz
    public TaskInfo task_info;

    public PopUpsControllerGame pop_ups_controller_game;

    /// <summary>
    /// SendEvent and SendEvent_2 share a signature but are distinct delegate types, so a handler
    /// stored for one event cannot be assigned as the other's delegate type.
    /// </summary>
    public delegate void SendEvent(NextCardEventArgs event_data);
    public delegate void SendEvent_2(NextCardEventArgs event_data);
    public delegate void SendEvent_3();
    public delegate void SendEvent_4(GameEventArgs event_data);

    public UISprite deck_highlight;
    /// <summary>
    /// buildMe copies min_depth to the deck cards container; max_depth is overwritten at the end of
    /// buildMe with slot_1's max depth.
    /// </summary>
    public int min_depth;
    public int max_depth;
	
	/// <summary>
	/// Set by any successful joker play; UndoMove clears it only once the joker container reports
	/// no used jokers, and it drives the failure and reset of task 5.
	/// </summary>
	public bool joker_used = false;

    GameObject _c1;

    /// <summary>
    /// Latch for task 1, so CheckTask reports TaskFailed or TaskCompleted only when the state
    /// flips, not on every check.
    /// </summary>
    bool _task_failed = false;

    /// <summary>
    /// Stack of move tags popped by UndoMove; this class pushes "deck", "joker", "wild_card",
    /// "cobweb_1" and "cobweb_0", and callers can add more through Moves_history.
    /// </summary>
    List<string> _moves_history;
    /// <summary>
    /// Parallel stacks filled only for "cobweb_1" moves, one face and one color per move, so their
    /// tops always belong to the same removed card.
    /// </summary>
    List<string> _killed_face_history;
    List<int> _killed_colors_history;

    [HideInInspector]
    public List<Card> _cards;

    [HideInInspector]
    public int _selected_card_id;

    [HideInInspector]
    public int _cards_quantity = 5;

    TweenPosition _tp;

    [HideInInspector]
    public JokerContainer _joker_container_cs;

    [HideInInspector]
    public UILabel _deck_counter_txt;

    /// <summary>
    /// Set only by OpenSlot, slot 2 first and slot 3 on a later call; slots whose flag is still
    /// false are skipped by draws, matching and OpenCardsValues.
    /// </summary>
    bool _slot_2_opened = false;
    bool _slot_3_opened = false;


    /// <summary>
    /// The history lists are created here, so any method that pushes to or pops from them needs
    /// Start to have run first.
    /// </summary>
    void Start()
    {
        _moves_history = new List<string>();
        _killed_face_history = new List<string>();
        _killed_colors_history = new List<int>();
		
		StartCoroutine(SetPositions());
        // Blitz hides the jokers; any other mode hides the two extra slots.
        if (LevelModel.Instance.level.mode == "blitz")
        {
            NGUITools.SetActive(joker_container, false);
        }
        else
        {
            NGUITools.SetActive(slot_2.gameObject, false);
            NGUITools.SetActive(slot_3.gameObject, false);
        }
    }
	
	/// <summary>
	/// Waits for the end of the current frame before setting the counter's z to -10, so this write
	/// comes after that frame's other updates.
	/// </summary>
	IEnumerator SetPositions(){
		yield return new WaitForEndOfFrame();
		Vector3 pos = deck_counter_go.transform.localPosition;
        pos.z = -10f;
        deck_counter_go.transform.localPosition = pos;
	}


    /// <summary>
    /// Needs at least one value: with an empty array the first deal would index _cards at -1 and
    /// throw.
    /// </summary>
    public void buildMe(string[] cards_values, string gameplay_mode = "puzzle")
    {
        _task_failed = false;

        _deck_counter_txt = deck_counter_txt_go.GetComponent<UILabel>();
        _deck_counter_txt.text = string.Empty + cards_values.Length;

        _cards_quantity = cards_values.Length;
        _selected_card_id = _cards_quantity - 1;

        //Deck cards
        DeckCardsContainer deck_cards_container_cs = deck_cards_container.GetComponent<DeckCardsContainer>();
        deck_cards_container_cs.min_depth = min_depth;
        _cards = deck_cards_container_cs.AddCards(cards_values, card_cont_pf);

        Card card_cs;
        // Every card gets the click handler, but only the card at _selected_card_id has its
        // collider enabled.
        for (int i = 0; i < _cards_quantity; i++)
        {
            card_cs = _cards[i];
            card_cs.MouseClick += NextCardClick;

        }
        // _selected_card_id still holds the last index here, so this takes the branch that also
        // resets the highlight's position, depth and size, then leaves it off.
        TurnHighlight(false);

        //Slots

        //puzzle
        slot_1.Init(card_cont_pf);
        // All three slots draw above the deck cards, each within a band of 100 depth units
        // starting at the container's max depth.
        slot_1.min_depth = deck_cards_container_cs.max_depth;
        slot_1.max_depth = deck_cards_container_cs.max_depth + 100;

        //Blitz
        slot_2.Init(card_cont_pf);
        slot_2.min_depth = deck_cards_container_cs.max_depth;
        slot_2.max_depth = deck_cards_container_cs.max_depth + 100;

        //Blitz
        slot_3.Init(card_cont_pf);
        slot_3.min_depth = deck_cards_container_cs.max_depth;
        slot_3.max_depth = deck_cards_container_cs.max_depth + 100;

        // Deals the top card without animation; its collider is disabled and the object hidden
        // because slot_1 now shows that face.
        card_cs = _cards[_selected_card_id];
        slot_1.AddCard(card_cs.getFace(), card_cs.getColor());
        BoxCollider bc = card_cs.gameObject.GetComponent<BoxCollider>();
        bc.enabled = false;

        NGUITools.SetActive(card_cs.gameObject, false);


        _selected_card_id--;

        _deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

        // Makes the new top card clickable; with a one-card deck the index is now -1 and nothing
        // is enabled.
        if (_selected_card_id > -1)
        {
            card_cs = _cards[_selected_card_id];
            bc = card_cs.gameObject.GetComponent<BoxCollider>();
            bc.enabled = true;

        }

        //Jokers
        _joker_container_cs = joker_container.GetComponent<JokerContainer>();
        // Jokers share the slots' base depth so they draw above the deck cards.
        _joker_container_cs.min_depth = deck_cards_container_cs.max_depth;

        _joker_container_cs.InitMe();
        _joker_container_cs.JokerSelected += NextCardJoker;
        max_depth = slot_1.max_depth;
    }

    #region Open Slots 2/3

    /// <summary>
    /// The first call opens slot 2, the second opens slot 3, and later calls only raise the event.
    /// A newly opened slot gets a card straight away when the pile still has one.
    /// </summary>
    public void OpenSlot()
    {
        // extra deal
        if (!_slot_2_opened)
        {
            _slot_2_opened = true;
            if (_selected_card_id > -1)
            {
                NextCardCoreBlitz(slot_2);
            }
        }
        else if (!_slot_3_opened)
        {
            _slot_3_opened = true;
            if (_selected_card_id > -1)
            {
                NextCardCoreBlitz(slot_3);
            }
        }
        // replace card cycle
        NextCardEventArgs event_data = new NextCardEventArgs();
        // The event carries the open faces of every opened slot, in slot order.
        event_data.cards_values = OpenCardsValues();
        if (OpenCardReplaced != null)
        {
            OpenCardReplaced(event_data);
        }
    }
    #endregion
    #region NextCard
    /// <summary>
    /// Any mode other than "puzzle" takes the blitz path.
    /// </summary>
    void NextCardClick(Card clicked_card)
    {
        if (LevelModel.Instance.level.mode == "puzzle")
        {
            NextCard(clicked_card);
        }
        else
        {
            NextCardBlitz(clicked_card);
        }
    }

    /// <summary>
    /// Moves selected_card's face to slot_1 but advances the pile by _selected_card_id, so callers
    /// pass the current top card. reset_series is false only when NextCardDouble draws.
    /// </summary>
    void NextCard(Card selected_card, bool reset_series = true)
    {

        if (pop_ups_controller_game.Audio_Source != null)
        {
            pop_ups_controller_game.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("nextcard"));
        }

        _moves_history.Add("deck");

        // Read before the new card is added, so prev_card_value is the face being covered.
        string open_face = slot_1.OpenCardFace();

        //Set reference to next card
        Card card_cs = _cards[_selected_card_id];

        BoxCollider bc = card_cs.gameObject.GetComponent<BoxCollider>();
        bc.enabled = false;

        _selected_card_id--;

        _deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

        if (_selected_card_id > -1)
        {
            card_cs = _cards[_selected_card_id];
            bc = card_cs.gameObject.GetComponent<BoxCollider>();
            bc.enabled = true;

        }

        // The animation start as an offset from the slot: a slot at (100, 0) and a card at (-200,
        // 0) give (-300, 0).
        Vector3 center_card_position = - (slot_1.transform.localPosition - selected_card.transform.localPosition);
        slot_1.AddCardAndMove(selected_card.getFace(), selected_card.getColor(),
            center_card_position);

        NGUITools.SetActive(selected_card.gameObject, false);

        // The highlight is switched off before DeckFinished so listeners see it off.
        if (_selected_card_id == -1 && DeckFinished != null)
        {
            TurnHighlight(false);
            DeckFinished();
        }

        NextCardEventArgs event_data = new NextCardEventArgs();
        event_data.card_value = selected_card.getFace();
        event_data.prev_card_value = open_face;
        event_data.check_missed_move = true;
        event_data.reset_series = reset_series;
        if (selected_card == null)
        {
            event_data.check_missed_move = false;
        }
        if (NextCardEv != null)
        {
            NextCardEv(event_data);
        }
        // Runs after the index has changed so task 1 is judged on the new remaining count.
        CheckTask();

    }



    /// <summary>
    /// Deals one card to slot_1, then one each to slot 2 and slot 3 if open, stopping early as soon
    /// as the pile empties.
    /// </summary>
    void NextCardBlitz(Card selected_card, bool reset_series = true)
    {
        pop_ups_controller_game.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("nextcard"));

        NextCardCoreBlitz(slot_1);
        if (_slot_2_opened && _selected_card_id > -1)
        {
            NextCardCoreBlitz(slot_2);
        }
        if (_slot_3_opened && _selected_card_id > -1)
        {
            NextCardCoreBlitz(slot_3);
        }
        if (_selected_card_id == -1 && DeckFinished != null)
        {
            DeckFinished();
        }
        NextCardEventArgs event_data = new NextCardEventArgs();
        event_data.cards_values = OpenCardsValues();
        event_data.check_missed_move = true;
        event_data.reset_series = reset_series;
        if (selected_card == null)
        {
            event_data.check_missed_move = false;
        }
        if (NextCardEv != null)
        {
            NextCardEv(event_data);
        }
    }

    /// <summary>
    /// Moves the top card into slot_blitz with animation and advances the pile; the pile must not
    /// be empty on entry.
    /// </summary>
    void NextCardCoreBlitz(Slot slot_blitz)
    {
        Card card_cs = _cards[_selected_card_id];

        BoxCollider bc = card_cs.gameObject.GetComponent<BoxCollider>();
        bc.enabled = false;
        Vector3 center_card_position = -(slot_blitz.gameObject.transform.localPosition - card_cs.transform.localPosition);
        slot_blitz.AddCardAndMove(card_cs.getFace(), card_cs.getColor(), center_card_position);

        NGUITools.SetActive(card_cs.gameObject, false);

        _selected_card_id--;

        _deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

        if (_selected_card_id > -1)
        {
            card_cs = _cards[_selected_card_id];
            bc = card_cs.gameObject.GetComponent<BoxCollider>();
            bc.enabled = true;

        }
    }

    /// <summary>
    /// Plays a joker only when one is available. The task 5 loop runs either way, so a joker played
    /// earlier still fails the task.
    /// </summary>
    void NextCardJoker(Card joker_card)
    {
        if (_joker_container_cs.available_jokers > 0)
        {
            pop_ups_controller_game.Audio_Source.PlayOneShot(
            AppConfig.Instance.GetClipByName("joker-use"));

            joker_used=true;
			
            _moves_history.Add("joker");
            _joker_container_cs.RemoveJoker();
			
            // The joker's position is in the container's space; adding the container position and
            // subtracting the slot position gives its start offset from slot_1.
            Vector3 center_card_position = joker_card.transform.localPosition - slot_1.transform.localPosition +
                _joker_container_cs.transform.localPosition;

            slot_1.AddCardAndMove(joker_card.getFace(), joker_card.getColor(),
                center_card_position);

            NextCardEventArgs event_data = new NextCardEventArgs();
            event_data.card_value = joker_card.getFace();

            if (OpenCardReplaced != null)
            {
                OpenCardReplaced(event_data);
            }
        }

        //check task
        for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
        {
            int task_id = LevelModel.Instance.level.tasks[i];

           
            if (task_id == 5 && joker_used)
            {
                task_info.TaskFailed(5);
				
                break;
            }
        }
		

    }

    /// <summary>
    /// Does not touch the pile index or counter. The animation starts from x 0 and a y of half the
    /// screen height scaled by pixelSize, e.g. a 1080-pixel screen with pixelSize 1 starts at (0,
    /// 540, 0).
    /// </summary>
    public void NextCardWild(Card wild_card)
    {
        _moves_history.Add("wild_card");
        Vector3 center_screen = new Vector3(0, Screen.height * .5f * AppConfig.Instance.pixelSize, 0);
        slot_1.AddCardAndMove(wild_card.getFace(), wild_card.getColor(), center_screen);

        NextCardEventArgs event_data = new NextCardEventArgs();
        event_data.card_value = wild_card.getFace();

        if (OpenCardReplaced != null)
        {
            OpenCardReplaced(event_data);
        }
    }
    #endregion
    #region DoublePlayCard

    /// <summary>
    /// Three outcomes: if slot_1 holds more than one open card, its top card is recorded and
    /// removed; otherwise, if the pile has a card, it is drawn without resetting the series;
    /// otherwise only a placeholder tag is pushed.
    /// </summary>
    public void NextCardDouble()
    {
        if (slot_1.OpenCardsQuantity() > 1)
        {
            _moves_history.Add("cobweb_1");
            // Face and color are taken before DoublePlayCard so they describe the card being
            // removed, for UndoMove to restore.
            _killed_face_history.Add(slot_1.OpenCardFace());
            _killed_colors_history.Add(slot_1.OpenCard().getColor());
            slot_1.DoublePlayCard();
        }
        else if (_selected_card_id > -1)
        {
            Card card_cs = _cards[_selected_card_id];
            // NextCard pushes its own "deck" tag, so this branch adds no cobweb tag.
            NextCard(card_cs, false);
        }
        else
        {
            _moves_history.Add("cobweb_0"); // no card to play off: an entry for the undo of this move
        }
    }
    #endregion
    #region Misc
    /// <summary>
    /// With an empty pile the highlight is always off, whatever b is; otherwise depth 99999 puts it
    /// above the cards.
    /// </summary>
    public void TurnHighlight(bool b)
    {
        if (_selected_card_id > -1)
        {
            deck_highlight.enabled = b;
            deck_highlight.transform.localPosition = Vector3.zero;
            deck_highlight.depth = 99999;
            deck_highlight.MakePixelPerfect();
        }
        else
        {
            deck_highlight.enabled = false;
        }
    }

    /// <summary>
    /// Returns the first slot, in order 1, 2, 3, whose open face matches c by CompareCards, or 0
    /// when none does. Slots that are not open are skipped.
    /// </summary>
    public int CheckComparedCards(Card c)
    {

        int id_in_slots = 0;
        if (game.cardOperations.CompareCards(c.getFace(), slot_1.OpenCardFace()))
        {
            id_in_slots = 1;
        }
        else if (_slot_2_opened &&
               game.cardOperations.CompareCards(c.getFace(), slot_2.OpenCardFace()))
        {
            id_in_slots = 2;
        }
        if (_slot_3_opened && id_in_slots == 0 &&
            game.cardOperations.CompareCards(c.getFace(), slot_3.OpenCardFace()))
        {
            id_in_slots = 3;
        }
        return id_in_slots;
    }

    public Vector3 SlotLocalPosition()
    {
        return slot_1.transform.localPosition;
    }

    /// <summary>
    /// Any n other than 1, 2 or 3 returns the zero vector.
    /// </summary>
    public Vector3 SlotLocalPosition(int n)
    {
        Vector3 slot_pos = new Vector3();
        if (n == 1)
        {
            slot_pos = slot_1.transform.localPosition;
        }
        else if (n == 2)
        {
            slot_pos = slot_2.transform.localPosition;
        }
        else if (n == 3)
        {
            slot_pos = slot_3.transform.localPosition;
        }
        return slot_pos;

    }

    /// <summary>
    /// Slots 2 and 3 start 80 and 160 units further left, scaled by dialogsMulty: with dialogsMulty
    /// 1.5, slot 3 moves 240 left. In puzzle mode the counter is shown and the end-level and
    /// buy-cards buttons are hidden.
    /// </summary>
    public void AddAndMoveCardToSlot(Card c, Vector3 start_position, int slot_id, int card_depth)
    {
        Slot addTo = slot_1;
        if (slot_id == 2)
        {
            start_position.x = start_position.x - 80 * AppConfig.Instance.dialogsMulty;
            addTo = slot_2;
        }
        else if (slot_id == 3)
        {
            start_position.x = start_position.x - 160 * AppConfig.Instance.dialogsMulty;
            addTo = slot_3;
        }
        addTo.AddCardAndMove(c.getFace(), c.getColor(), start_position, card_depth);

        if (LevelModel.Instance.level.mode == "puzzle")
        {
            NGUITools.SetActive(deck_counter_go, true);
            NGUITools.SetActive(game.end_level_btn_go, false);
            NGUITools.SetActive(game.buy_cards_btn_go, false);
        }
    }

    /// <summary>
    /// Places the card without animation and switches the counter and buttons in every mode.
    /// </summary>
    public void AddCardToSlot(Card c)
    {
        slot_1.AddCard(c.getFace(), c.getColor());

        NGUITools.SetActive(deck_counter_go, true);
        NGUITools.SetActive(game.end_level_btn_go, false);
        NGUITools.SetActive(game.buy_cards_btn_go, false);
    }

    public void AddAndMoveCardToSlot(Card c, Vector3 start_position, int card_depth)
    {
        slot_1.AddCardAndMove(c.getFace(), c.getColor(), start_position, card_depth);
    }

    /// <summary>
    /// Passes the current index to the container and subscribes clicks on the first cards.Length
    /// entries of the returned list. The counter always ends as the new index plus one: 3 left
    /// (index 2) plus 4 extra shows 7 with index 6, and an empty pile (index -1) plus 4 shows 4
    /// with index 3.
    /// </summary>
    public void ExtraCards(string[] cards, int[] cards_colors)
    {
        DeckCardsContainer deck_cards_container_cs = deck_cards_container.GetComponent<DeckCardsContainer>();
        _cards = deck_cards_container_cs.AddExtraCards(cards, cards_colors, _selected_card_id);

        Card card_cs;
        for (int i = 0; i < cards.Length; i++)
        {
            card_cs = _cards[i];
            card_cs.MouseClick += NextCardClick;

        }
        if (_selected_card_id < 0)
        {
            _deck_counter_txt.text = string.Empty + cards.Length;
        }
        else
        {
            _deck_counter_txt.text = string.Empty + (cards.Length + _selected_card_id + 1);
        }
        _selected_card_id += cards.Length;

        NGUITools.SetActive(deck_counter_go, true);
        NGUITools.SetActive(game.end_level_btn_go, false);
        NGUITools.SetActive(game.buy_cards_btn_go, false);
    }
    #endregion
    #region IB

    public void IBAddRemoveCards(Vector3 start_position, bool positive)
    {

        // The label is "+" and the first strength value, or "-" and the second when removing and
        // the array has at least two values.
        string prefix = "+" + LevelModel.Instance.level.i_b_strength[0];
        if (!positive && LevelModel.Instance.level.i_b_strength != null && LevelModel.Instance.level.i_b_strength.Length > 1)
        {
            prefix = "-" + LevelModel.Instance.level.i_b_strength[1];
        }


        // The points label flies for 1 second to this fixed spot; the card change waits for the
        // tween to finish.
        Vector3 target_position = new Vector3(-40 * AppConfig.Instance.dialogsMulty, 0, -10);
        GameObject fly_points_go = NGUITools.AddChild(gameObject, flying_points_pf);
        fly_points_go.transform.localPosition = start_position;
        FlyingPoints fly_cs = fly_points_go.GetComponent<FlyingPoints>();
        fly_cs.DressMe(prefix);

        TweenPosition tp = TweenPosition.Begin(fly_points_go, 1f, target_position);
        if (positive)
        {
            tp.onFinished += AddCards;
        }
        else
        {
            tp.onFinished += RemoveCards;
        }
    }

    /// <summary>
    /// Detaches itself and destroys the flying label before adding i_b_strength[0] random cards
    /// through ExtraCards.
    /// </summary>
    void AddCards(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished -= AddCards;
            NGUITools.SetActive(tween.gameObject, false);
            Destroy(tween.gameObject);

            int cards_num = LevelModel.Instance.level.i_b_strength[0];

            string[] rnd_card_faces = game.cardOperations.generateRandomFaces(cards_num, false);
            int[] random_colors = game.cardOperations.generateRandomColors(cards_num);

            ExtraCards(rnd_card_faces, random_colors);
        }
    }

    /// <summary>
    /// Discards up to i_b_strength[1] top cards without putting them into a slot or the history, so
    /// UndoMove cannot bring them back. With 2 left and a strength of 3, two are removed, the index
    /// reaches -1 and DeckFinished is raised.
    /// </summary>
    void RemoveCards(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished -= RemoveCards;
            NGUITools.SetActive(tween.gameObject, false);
            Destroy(tween.gameObject);

            int cards_num = LevelModel.Instance.level.i_b_strength[1];

            for (int i = 0; i < cards_num; i++)
            {
                if (_selected_card_id > -1)
                {
                    Card card_cs = _cards[_selected_card_id];

                    BoxCollider bc = card_cs.gameObject.GetComponent<BoxCollider>();
                    bc.enabled = false;

                    NGUITools.SetActive(card_cs.gameObject, false);

                    _selected_card_id--;

                    _deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

                    if (_selected_card_id > -1)
                    {
                        card_cs = _cards[_selected_card_id];
                        bc = card_cs.gameObject.GetComponent<BoxCollider>();
                        bc.enabled = true;

                    }
                }
            }

            if (_selected_card_id <= -1 && DeckFinished != null)
            {
                TurnHighlight(false);
                DeckFinished();
            }
        }
    }

    #endregion


    public void ExtraJoker()
    {
        _joker_container_cs.AddJoker();
    }

    public void SaveCardMode()
    {
        slot_1.SaveCardMode(true);
    }

    /// <summary>
    /// Puzzle only. It checks just the first task with id 1: if its value exceeds the cards left,
    /// the task fails. A value of 3 with 2 cards left fails it, and an undo back to 3 completes it
    /// again.
    /// </summary>
    void CheckTask()
    {
        if (LevelModel.Instance.level.mode == "puzzle")
        {
            for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
            {
                int task_id = LevelModel.Instance.level.tasks[i];

                if (task_id == 1)
                {
                    if (LevelModel.Instance.level.tasks_values[i] > _selected_card_id + 1)
                    {
                        if (!_task_failed)
                        {
                            _task_failed = true;
                            task_info.TaskFailed(1);
                        }
                    }
                    else
                    {
                        if (_task_failed)
                        {
                            _task_failed = false;
                            task_info.TaskCompleted(1);
                        }
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds a short-lived joker card under slot_1 at its center, drawn at depth 1000, and starts
    /// its disappear animation.
    /// </summary>
    public void JokerFinAnimation()
    {
        GameObject joker_finish_go = NGUITools.AddChild(gameObject, card_cont_pf);
        // Reparenting after AddChild places the card in slot_1's space, so the zero position is
        // the slot center.
        joker_finish_go.transform.parent = slot_1.transform;

        joker_finish_go.transform.localPosition = new Vector3(0, 0, 0);
        Card card_cs = joker_finish_go.GetComponent<Card>();
        card_cs.killed = false;
        card_cs.AddCardFace(CardOperations.JOKER);
        card_cs.ApplyColor(3);
        card_cs.ShowFace(true, false);
        card_cs.GrayMe(false);
        card_cs.SetDepth(1000);
        card_cs.CardDisap(true, 100, true);
    }

    /// <summary>
    /// Always starts with slot_1's face, so the list holds one to three entries.
    /// </summary>
    public List<string> OpenCardsValues()
    {
        List<string> res = new List<string>();
        res.Add(slot_1.OpenCardFace());
        if (_slot_2_opened)
        {
            res.Add(slot_2.OpenCardFace());
        }
        if (_slot_3_opened)
        {
            res.Add(slot_3.OpenCardFace());
        }
        return res;
    }

    /// <summary>
    /// Pops the last tag and reverses it, then returns it so the caller can undo its own part. The
    /// history must not be empty: with no entries the index is -1 and the access throws.
    /// </summary>
    public string UndoMove()
    {
        string last_move = _moves_history[_moves_history.Count - 1];
        _moves_history.RemoveAt(_moves_history.Count - 1);

        if (last_move == "deck")
        {
            // Moving the index up one puts the drawn card back on top: from index 3 to 4, card 3
            // loses its collider and card 4 is shown and clickable again.
            _selected_card_id++;

            Card card_cs = null;
            BoxCollider bc = null;

            // At index 0 there is no card underneath to disable.
            if (_selected_card_id > 0)
            {
                card_cs = _cards[_selected_card_id - 1];
                bc = card_cs.gameObject.GetComponent<BoxCollider>();
                bc.enabled = false;
            }

            _deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

            if (_selected_card_id > -1)
            {
                card_cs = _cards[_selected_card_id];
                NGUITools.SetActive(card_cs.gameObject, true);
                bc = card_cs.gameObject.GetComponent<BoxCollider>();
                bc.enabled = true;

            }

            slot_1.UndoMove();
            // Index 0 means the pile was empty before this undo, so the end-level and buy-cards
            // buttons are hidden and the counter comes back.
            if (_selected_card_id == 0)
            {
                NGUITools.SetActive(game.end_level_btn_go, false);
                NGUITools.SetActive(game.buy_cards_btn_go, false);
                NGUITools.SetActive(deck_counter_go, true);
            }
        }
        else if (last_move == "joker")
        {
            slot_1.UndoMove();
            _joker_container_cs.UndoMove();
			
			// Only when no used jokers remain does task 5 go back to its reset state.
			if(_joker_container_cs.number_of_used_jokers<1){joker_used=false;}
			
			//check task
	        for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
	        {
	            int task_id = LevelModel.Instance.level.tasks[i];
	
	            if (task_id == 5 && !joker_used)
	            {
					task_info.ResetTask(5);
					break;
				}
			}
			
        }
        else if (last_move == "wild_card")
        {

            GameEventArgs event_data = new GameEventArgs();
            // Read before the slot is undone, so listeners get the wild card being taken back.
            event_data.selected_card = slot_1.OpenCard();
            if (WildCardCollected != null)
            {
                WildCardCollected(event_data);
            }

            slot_1.UndoMove();

        }
        else if (last_move == "table")
        {
            slot_1.UndoMove();
        }
        else if (last_move == "cobweb_1")
        {
            // Restores the card removed by the matching "cobweb_1" move and pops its face and
            // color together so both stacks stay aligned.
            slot_1.AddCard(_killed_face_history[_killed_face_history.Count - 1],
            _killed_colors_history[_killed_colors_history.Count - 1]);
            _killed_face_history.RemoveAt(_killed_face_history.Count - 1);
            _killed_colors_history.RemoveAt(_killed_colors_history.Count - 1);
        }
        // "cobweb_0" and unknown tags change nothing here, but task 1 is rechecked for every tag.
        CheckTask();

        return last_move;
    }

    /// <summary>
    /// Like a draw, but with no animation, history entry, event or task check; the pile must not be
    /// empty.
    /// </summary>
    public void ForceNextCard()
    {
        Card card_cs = _cards[_selected_card_id];
        slot_1.AddCard(card_cs.getFace(), card_cs.getColor());

        BoxCollider bc = card_cs.gameObject.GetComponent<BoxCollider>();
        bc.enabled = false;

        NGUITools.SetActive(card_cs.gameObject, false);

        _selected_card_id--;

        _deck_counter_txt.text = string.Empty + (_selected_card_id + 1);

        if (_selected_card_id > -1)
        {
            card_cs = _cards[_selected_card_id];
            bc = card_cs.gameObject.GetComponent<BoxCollider>();
            bc.enabled = true;

        }
    }

    /// <summary>
    /// Pushes a "deck" tag without drawing, so the next UndoMove will move one card from slot_1
    /// back onto the pile.
    /// </summary>
    public void AddHistoryDeck()
    {
        _moves_history.Add("deck");
    }

    /// <summary>
    /// Returns the index, one less than the counter: a counter of 4 returns 3, and an empty pile
    /// returns -1.
    /// </summary>
    public int NumberOfRemainingCards()
    {
        return _selected_card_id;
    }

    public int AvailableJokers()
    {
        return _joker_container_cs.available_jokers;
    }

    /// <summary>
    /// Exposes the live list, so tags added or removed by callers change what UndoMove will
    /// reverse.
    /// </summary>
    public List<string> Moves_history
    {
        get
        {
            return _moves_history;
        }
    }

    public Slot Slot_cs
    {
        get
        {
            return slot_1;
        }
    }

    /// <summary>
    /// Swaps slot_1's open face for a joker without adding any history entry.
    /// </summary>
    public void StartWithJoker()
    {
        slot_1.ChangeOpenCard(CardOperations.JOKER);
    }

    /// <summary>
    /// buildMe copies min_depth to the container, so this affects only decks built afterwards.
    /// </summary>
    public void SetDepth(int my_depth)
    {
        min_depth = my_depth;
    }


}
