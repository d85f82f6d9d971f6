/*
 * Runs one level of a card-matching game in either puzzle or blitz mode, acting as the hub that
 * wires the deck, table, task, timer, streak and pop-up components together. Start pauses the
 * level and hands setup to a coroutine, which deals random faces to the deck and table, subscribes
 * to their events and, after a delay, applies pre-level and permanent boosters. Table clicks go
 * through CheckMatch or CheckMatchBlitz, and deck draws go through NextCard. Each move is pushed
 * onto parallel history lists, which UndoCore pops. The end conditions are a cleared table, an
 * exhausted deck, time running out, completed tasks or the end buttons. They all lead through
 * LevelSummary and CheckRealization to FinPanel, which saves progress remotely on success. Most
 * shared state lives on the LevelModel, AppModel and PlayerModel singletons.
 */
using System;
using System.Collections.Generic;
using Amf;
using UnityEngine;

/// <summary>
/// Scene controller for a running level. StartIE calls GetComponent on the inspector references
/// below without null checks, so every one of them must be assigned in the scene.
/// </summary>
public class Game : MonoBehaviour
{
    public GameObject elf_anim_pf;
    /// <summary>
    /// StartIE replaces this prefab with the mobile one on short screens, so every later tutorial
    /// spawn uses whichever prefab was chosen there.
    /// </summary>
    public GameObject tutorial_view_pf;
    public GameObject tutorial_view_mobile_pf;
    public GameObject ferry_friend_helper_pf;

    public GameObject bottom_left_anchor;
    public GameObject pop_ups_controller;
    public GameObject deck;
    public GameObject table_with_cards;
    public GameObject series_counter;
    public GameObject level_time;
    public GameObject task_info;
    public UISprite bottom_deck_ui;
    public UISprite bottom_boosters_ui;
    public UISprite bottom_wild_ui;
    public GameObject undo_btn_go;
    public GameObject buy_cards_btn_go;
    public GameObject end_level_btn_go;

    public UISprite deck_puzzle_right_decor;
    public UISprite wild_puzzle_right_decor;

    public UISprite deck_blitz_right_decor;
    public UISprite deck_blitz_left_panel;
    public UISprite boosters_left_decor;
    public UISprite boosters_top_decor;

    public UIPanel sand_decor_puzzle;
    public UIPanel sand_decor_blitz;

    public PointsIngame points;
    /// <summary>
    /// Enabled and stretched over the whole screen when the level ends, so clicks no longer reach
    /// the table while the closing animation plays.
    /// </summary>
    public BoxCollider colliderBlocker;

    [HideInInspector]
    public bool elf_booster;

    public delegate void SendEvent(Card this_card);
    /// <summary>
    /// Raised with the card when a wild card is taken from the table in CheckMatch, or when the
    /// deck's own WildCardCollected event is forwarded in puzzle mode.
    /// </summary>
    public event SendEvent WildCollected;

    public GameObject tooltip_pf;
    public GameObject tooltip_phones_pf;

    /// <summary>
    /// Stays null until RemoveAllTooltips first runs. UndoMoveHold always calls that method before
    /// adding to the list, so the list exists whenever it is appended to.
    /// </summary>
    private List<GameObject> openedTooltips;
    
    [HideInInspector]
    public PopUpsControllerGame _pop_ups_controller_cs;
    private TableWithCards _table_with_cards_cs;
    private Deck _deck_cs;
    [HideInInspector]
    public TaskInfo _task_info_cs;
    private SeriesCounter _series_counter_cs;
    [HideInInspector]
    public LevelTime _level_time_cs;
    private UndoBtn _undo_btn;

    private int _prev_depth;
    /// <summary>
    /// Undo stack of move tags: "deck", "deck wood", "table killed", "table wood", "table double"
    /// and "wild_card". Every push comes with a push to _streak_history, and every pop with a pop
    /// from it, so the two lists stay the same length. Table and wild moves also push the card onto
    /// _cards_killed.
    /// </summary>
    private List<string> _moves_history;
    private List<int> _streak_history;
    /// <summary>
    /// Streak count passed to the series counter. NextCard resets it to 0 on every deck draw, and
    /// UndoCore restores it from the series counter.
    /// </summary>
    private int _cards_in_a_row;
    private bool _highlight_matched;
    /// <summary>
    /// Set only in puzzle mode. NextCard consults it before touching the undo button, which is
    /// hidden in blitz.
    /// </summary>
    private bool _undo_booster;
    /// <summary>
    /// True while no move has yet unlocked the undo button. CheckMatch and NextCard use it to
    /// unlock the button once, and it returns to true whenever the move history becomes empty
    /// again.
    /// </summary>
    private bool _first_round;
    private bool _highlight_deck;
    /// <summary>
    /// Free undos left: 1 at the start and 2 with the undo booster. At zero, UndoMove charges the
    /// undo item's price instead, and the button is switched to buy mode.
    /// </summary>
    private int _undo_moves;
    private float _points_multiplier;
    /// <summary>
    /// Faces of the wild cards taken during this level. On success they are saved to the model, and
    /// on failure their item quantities are reset.
    /// </summary>
    private List<string> _collected_wild_cards;
    /// <summary>
    /// Table cards removed by undoable moves, used as a stack in step with the "table …" and
    /// "wild_card" history entries.
    /// </summary>
    private List<Card> _cards_killed;

    private List<GameObject> _tutorials_views;
    /// <summary>
    /// One-shot counters for tutorial steps, keyed by tutorial number. The keys are seeded in
    /// StartIE so that reading them with the indexer never throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int, int> _tut_counter;
    /// <summary>
    /// Last incidental-booster card that Tut_13_14 pointed at. Its tutorials are shown again only
    /// when that card changes.
    /// </summary>
    private Card _ib_card;
    private IncidentalBoosterController ib_controller;
    /// <summary>
    /// Set when the table is cleared or the level ends. CheckMatch and CheckDeckFinished then skip
    /// highlights and the deck-exhausted check.
    /// </summary>
    private bool _game_over;

    private GameObject ferry_friend_go;

    [HideInInspector]
    public GameObject taskClickTutorial;
    [HideInInspector]
    public CardOperations cardOperations;

    private HUDGame hudGame;
    private RemoteManager _remote_manager;
    /// <summary>
    /// Blitz tutorial steps already shown. Tut_Blitz tests the keys for presence only, so any
    /// stored value counts as shown.
    /// </summary>
    private Dictionary<string, bool> blitzTutorialShown;

    /// <summary>
    /// Resets the buyer flag and ice counter, marks the level paused before the deferred setup in
    /// StartIE runs, and creates the CardOperations used for every random face and colour in the
    /// level.
    /// </summary>
    private void Start()
    {
        LevelModel.Instance.isBuyer = false;
        LevelModel.Instance.iceCures = 0;

        LevelModel.Instance.PauseLevel(true);
        cardOperations = new CardOperations();
        StartCoroutine(StartIE());
    }

    private System.Collections.IEnumerator StartIE()
    {
        // Setup is deferred to the end of the frame, so the components it wires have already run
        // their own Start in this frame.
        yield return new WaitForEndOfFrame();

        // Chooses the mobile tutorial prefab for short screens. A 768-pixel height is excluded, so
        // a height of 720 uses the mobile prefab while 768 and 800 keep the normal one.
        if (AppConfig.Instance.screenHeight < 800 && AppConfig.Instance.screenHeight != 768)
        {
            tutorial_view_pf = tutorial_view_mobile_pf;
        }

        AppConfig.Instance.Console();
        LevelModel.Instance.has_friend_helped = false;

        _pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();
        NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);

        // Clears per-level results on the shared LevelModel so that values from a previous level
        // do not leak into this one's summary.
        LevelModel.Instance.gold_won = 0;
        LevelModel.Instance.is_treasure_won = false;
        LevelModel.Instance.has_advanced_level = false;
        LevelModel.Instance.score = 0;
        LevelModel.Instance.has_friend_helped = false;
        LevelModel.Instance.totalLevelTimeLeft = 0f;
        LevelModel.Instance.wood_cured = false;
        LevelModel.Instance.cardsLeftInDeck = 0;

        _points_multiplier = 1f;
        _moves_history = new List<string>();
        _streak_history = new List<int>();
        _collected_wild_cards = new List<string>();
        _cards_killed = new List<Card>();
        _tutorials_views = new List<GameObject>();

        // Tutorial counters start at 0. PauseGame, CheckMatch and Tut_2_6 each increment their key
        // once to show a hint a single time.
        _tut_counter = new Dictionary<int, int>();
        _tut_counter.Add(3, 0); //click on any card
        _tut_counter.Add(4, 0); //click on task icon
        _tut_counter.Add(6, 0);
        _tut_counter.Add(10, 0);
        _tut_counter.Add(13, 0);
        _tut_counter.Add(14, 0);
        _tut_counter.Add(15, 0);
        _tut_counter.Add(16, 0);
        _tut_counter.Add(17, 0);

        _cards_in_a_row = 0;
        _highlight_matched = false;
        _undo_booster = false;
        _first_round = true;
        _highlight_deck = false;
        _ib_card = null;

        blitzTutorialShown = new Dictionary<string, bool>();

        _undo_moves = 1;
        elf_booster = false;

        _level_time_cs = level_time.GetComponent<LevelTime>();
        _task_info_cs = task_info.GetComponent<TaskInfo>();
        _series_counter_cs = series_counter.GetComponent<SeriesCounter>();
        // Streak completion reports task 4 through StreakTaskCompleted. turnBonus is called on the
        // counter before any card is dealt.
        _series_counter_cs.StreakCompleted += StreakTaskCompleted;
        _series_counter_cs.turnBonus();

        // Puzzle levels size the table from their card layout list, while blitz levels use the
        // configured cards_table count instead.
        int number_of_deck_cards = LevelModel.Instance.level.cards_deck;
        int number_of_table_cards = LevelModel.Instance.level.cards.Count;
        int cards_in_game = number_of_deck_cards + number_of_table_cards;

        if (LevelModel.Instance.level.mode == "blitz")
        {
            number_of_deck_cards = LevelModel.Instance.level.cards_deck;
            number_of_table_cards = LevelModel.Instance.level.cards_table;
            cards_in_game = number_of_deck_cards + number_of_table_cards;
        }

        // One random batch covers the whole level. The first cards_deck faces go to the deck and
        // the rest to the table. For example, with 20 deck and 28 table cards, 48 faces are
        // generated: indices 0–19 feed the deck and 20–47 the table.
        string[] cards_faces = cardOperations.generateRandomFaces(cards_in_game);
        string[] deck_faces = new string[number_of_deck_cards];
        string[] table_faces = new string[number_of_table_cards];
        Array.Copy(cards_faces, 0, deck_faces, 0, number_of_deck_cards);
        Array.Copy(cards_faces, number_of_deck_cards, table_faces, 0, number_of_table_cards);
        _deck_cs = deck.GetComponent<Deck>();
        _deck_cs.pop_ups_controller_game = _pop_ups_controller_cs;
        // The deck's depth range starts at 0.
        _deck_cs.min_depth = 0;

        if (LevelModel.Instance.level.mode == "blitz")
        {
            // Blitz decks get no task_info link and no wild-card event. Only puzzle mode forwards
            // collected wild cards.
            _deck_cs.buildMe(deck_faces, "blitz");
            _deck_cs.NextCardEv += NextCard;
            _deck_cs.OpenCardReplaced += OpenCardReplaced;
            _deck_cs.DeckFinished += DeckFinished;
        }
        else
        {
            _deck_cs.buildMe(deck_faces, "puzzle");
            _deck_cs.task_info = this._task_info_cs;
            _deck_cs.NextCardEv += NextCard;
            _deck_cs.OpenCardReplaced += OpenCardReplaced;
            _deck_cs.DeckFinished += DeckFinished;
            _deck_cs.WildCardCollected += Handle_deck_csWildCardCollected;
        }

        _table_with_cards_cs = table_with_cards.GetComponent<TableWithCards>();
        // The table's depth range starts where the deck's ends, so their NGUI depths do not
        // overlap. This line must stay after buildMe, because max_depth is read from the built
        // deck.
        _table_with_cards_cs.min_depth = _deck_cs.max_depth;

        if (LevelModel.Instance.level.mode == "blitz")
        {
            _table_with_cards_cs.BuildMe(table_faces);
        }
        else
        {
            // The ring effect is shown only when playing the player's furthest unlocked level.
            bool showRingEffect = false;
            if (PlayerModel.Instance.player.current_level == PlayerModel.Instance.player.max_level)
            {
                showRingEffect = true;
            }
            _table_with_cards_cs.BuildMePuzzle(table_faces, _task_info_cs, showRingEffect);
        }

        // One of two match handlers is chosen per mode. OnDisable removes the matching handler
        // using the same mode test.
        if (LevelModel.Instance.level.mode == "puzzle")
        {
            _table_with_cards_cs.CardSelected += CheckMatch;
        }
        else
        {
            _table_with_cards_cs.CardSelected += CheckMatchBlitz;
        }

        ClickSender cs = null;

        if (LevelModel.Instance.level.mode == "puzzle")
        {
            // Puzzle setup: tasks are initialised, all-tasks-done ends the level, and the undo
            // button is wired but locked until the first draw or match unlocks it.
            _task_info_cs.Init();
            _task_info_cs.TasksCompletedEv += AllTasksCompleted;

            cs = this.undo_btn_go.GetComponent<ClickSender>();
            cs.MouseClick += UndoMove;
            cs.MouseHold += UndoMoveHold;
            cs.is_locked = true;
            this._undo_btn = this.undo_btn_go.GetComponent<UndoBtn>();
            _undo_booster = true;

            _level_time_cs.Hide();
            // Walks the level's tasks. Task 2 shows the timer, starts it with that task's value
            // and pauses it at once. Task 4 sets the series counter's target. For example, tasks
            // {2, 4} with values {90, 6} give a 90-unit timer and a streak target of 6.
            for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
            {
                if (LevelModel.Instance.level.tasks[i] == 2)
                {
                    _level_time_cs.Show();
                    _level_time_cs.Begin(LevelModel.Instance.level.tasks_values[i]);
                    _level_time_cs.Pause();

                    _level_time_cs.TimeFinishedEv += TimeFinished;
                    _level_time_cs.TaskTimeCompletedEv += TaskTimeCompleted;
                }

                if (LevelModel.Instance.level.tasks[i] == 4)
                {
                    _series_counter_cs.task_value = LevelModel.Instance.level.tasks_values[i];
                }
            }
        }
        // Blitz always runs a level timer of level_time. Unlike puzzle mode it is not paused here,
        // but PauseGame is called further down.
        if (LevelModel.Instance.level.mode == "blitz")
        {
            _level_time_cs.Show();
            _level_time_cs.Begin(LevelModel.Instance.level.level_time);

            _level_time_cs.TimeFinishedEv += TimeFinished;
        }

        List<string> selected_boosters = new List<string>();
        ItemVO item;

        foreach (KeyValuePair<string, ItemVO> kvp in AppModel.Instance.items_library)
        {
            item = kvp.Value;
        }

        // Pre-level boosters chosen before the level mark the player as a buyer. Permanent
        // boosters for the current mode are added only if the player owns at least one.
        for (int i = 0; i < LevelModel.Instance.prelevel_boosters.Count; i++)
        {
            item = LevelModel.Instance.prelevel_boosters[i];
            selected_boosters.Add(item.name);
            LevelModel.Instance.isBuyer = true;
        }

        if (LevelModel.Instance.level.mode == "blitz")
        {
            for (int i = 0; i < AppConfig.BLITZ_PERMANENT_BOOSTERS.Count; i++)
            {
                item = AppModel.Instance.items_library[AppConfig.BLITZ_PERMANENT_BOOSTERS[i]];
                if (item.quantity > 0)
                {
                    selected_boosters.Add(item.name);
                }
            }
        }
        else
        {
            for (int i = 0; i < AppConfig.PUZZLE_PERMANENT_BOOSTERS.Count; i++)
            {
                item = AppModel.Instance.items_library[AppConfig.PUZZLE_PERMANENT_BOOSTERS[i]];
                if (item.quantity > 0)
                {
                    selected_boosters.Add(item.name);
                }
            }
        }

        // The boosters are applied one second later, in AddBoostersIE.
        AddBoosters(selected_boosters);

        // Both end buttons start hidden and locked and both route to GameOver. TableFinished and
        // DeckFinished reveal and unlock them.
        cs = end_level_btn_go.GetComponent<ClickSender>();
        cs.is_locked = true;
        cs.MouseClick += GameOver;
        NGUITools.SetActive(end_level_btn_go, false);

        cs = buy_cards_btn_go.GetComponent<ClickSender>();
        cs.is_locked = true;
        cs.MouseClick += GameOver;
        NGUITools.SetActive(buy_cards_btn_go, false);

        // Puzzle levels open the tutorial or task panel after a short delay.
        if (LevelModel.Instance.level.mode == "puzzle")
        {
            Panels();
        }

        // Model events drive booster grants, end panels and pause changes. Saved-card moves from
        // the deck slot feed the undo history through SaveCardMove.
        AppModel.Instance.DataUpdate += AppModelUpdated;
        LevelModel.Instance.DataUpdate += LevelModelUpdated;
        _deck_cs.Slot_cs.SaveCardMove += SaveCardMove;

        ib_controller = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>();
        ib_controller.IBAction += IBAdd;

        cs = end_level_btn_go.GetComponent<ClickSender>();
        cs.SetLabel(TextUtil.Instance.GetText("btn_end_level"), string.Empty);

        cs = buy_cards_btn_go.GetComponent<ClickSender>();
        cs.SetLabel(TextUtil.Instance.GetText("btn_buy_cards"), string.Empty);

        // The deck counter stays hidden until PauseGame or AddCardsToDeck shows it, once play can
        // begin.
        NGUITools.SetActive(_deck_cs.deck_counter_go, false);

        // Blitz layout: the wild-card strip is hidden and its space goes to the deck strip, and
        // the boosters strip shrinks. Moving by half the size change keeps one edge fixed for a
        // centre-pivoted sprite. With dialogsMulty 1, the deck strip moves right by 70 while
        // widening by 140, so its left edge stays put. The boosters strip moves right by 94 while
        // narrowing by 188, so its right edge stays put.
        if (LevelModel.Instance.level.mode == "blitz")
        {
            this.bottom_wild_ui.enabled = false;

            Vector3 tempPos = bottom_deck_ui.transform.localPosition;
            Vector3 tempScl = bottom_deck_ui.transform.localScale;
            tempPos.x = tempPos.x + (70f * AppConfig.Instance.dialogsMulty);
            tempScl.x = tempScl.x + (140f * AppConfig.Instance.dialogsMulty);
            bottom_deck_ui.transform.localPosition = tempPos;
            bottom_deck_ui.transform.localScale = tempScl;

            // Blitz deals the table at once. PauseGame then reads LevelModel.is_paused: if the
            // level is still paused from Start, it halts the timer that was just begun.
            StartCoroutine(_table_with_cards_cs.ShowCardsAnimation());
            PauseGame();

            NGUITools.SetActive(undo_btn_go, false);
            NGUITools.SetActive(_task_info_cs.gameObject, false);
            
            this.deck_puzzle_right_decor.enabled = false;
            this.wild_puzzle_right_decor.enabled = false;

            this.deck_blitz_right_decor.enabled = true;
            this.deck_blitz_left_panel.enabled = true;
            this.boosters_top_decor.enabled = false;
            // The left booster decoration moves by the same 188 units that the boosters strip
            // loses, so it stays at that strip's new left edge.
            this.boosters_left_decor.transform.localPosition = this.boosters_left_decor.transform.localPosition + new Vector3(188f, 0, 0) * AppConfig.Instance.dialogsMulty ;

            Vector3 boostersPos = this.bottom_boosters_ui.transform.localPosition;
            Vector3 boostersScl = this.bottom_boosters_ui.transform.localScale;
            boostersPos.x = boostersPos.x + (94f * AppConfig.Instance.dialogsMulty);
            boostersScl.x = boostersScl.x - (188f * AppConfig.Instance.dialogsMulty);
            this.bottom_boosters_ui.transform.localPosition = boostersPos;
            this.bottom_boosters_ui.transform.localScale = boostersScl;

            level_time.transform.localPosition = level_time.transform.localPosition + new Vector3(50, -72.5f, 0) * AppConfig.Instance.dialogsMulty;

            this.sand_decor_puzzle.enabled = false;
            this.sand_decor_blitz.enabled = true;
        }

        // hudGame is assigned only at the end of setup, while KillCard, CheckMatch and the
        // end-of-level methods read it. Those paths therefore rely on StartIE having finished.
        hudGame = _table_with_cards_cs.hud_game.GetComponent<HUDGame>();

        // The level attempt is reported one second after setup.
        yield return new WaitForSeconds(1f);
        AppModel.Instance.SendStats_post_level_attempts(LevelModel.Instance.level.number);
    }

    /// <summary>
    /// Delays 0.2 seconds, then opens the tutorial panel if the current level has one configured,
    /// otherwise the task panel.
    /// </summary>
    public void Panels()
    {
        StartCoroutine(PanelsIE());
    }

    private System.Collections.IEnumerator PanelsIE()
    {
        yield return new WaitForSeconds(0.2f);

        if (AppConfig.Instance.TUTORIALS.ContainsKey(LevelModel.Instance.current_level))
        {
            _pop_ups_controller_cs.ShowPanel("tutorial");
        }
        else
        {
            _pop_ups_controller_cs.ShowPanel("task_panel");
        }
    }

    /// <summary>
    /// Arms the elf booster and shows viewfinders on the table. The next table click in CheckMatch
    /// consumes it.
    /// </summary>
    public void ElfBooster()
    {
        this.elf_booster = true;
        this._table_with_cards_cs.ViewfindersMode(true);
    }

    /// <summary>
    /// Applies an incidental booster triggered from a table card. Each branch reads the booster
    /// card from the table's controller and animates its effect from that card's position.
    /// </summary>
    private void IBAdd(GameEventArgs gea)
    {
        if (gea.type == AppConfig.BOOST_EXTRA_CARDS)
        {
            Card temp_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
            // The card's local position is shifted up by half the screen height in NGUI units, the
            // same vertical offset used when matched cards fly to a deck slot.
            Vector3 temp_pos = temp_card.transform.localPosition + new Vector3(0, UnityEngine.Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0);

            _deck_cs.IBAddRemoveCards(temp_pos, true);

            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_add_cards_positive"));
            }
        }
        else if (gea.type == AppConfig.BOOST_GOBLIN)
        {
            Card temp_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
            // The number of cards to uncover comes from the first element of the level's
            // i_b_strength.
            _table_with_cards_cs.UncoverXCards(LevelModel.Instance.level.i_b_strength[0], temp_card.transform.localPosition);

            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_flip_cards_positive_02"));
            }
        }
        else if (gea.type == AppConfig.BOOST_TAKE_AWAY_CARDS)
        {
            Card temp_card = this._table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
            Vector3 temp_pos = temp_card.transform.localPosition + new Vector3(0, UnityEngine.Screen.height * 0.5f * AppConfig.Instance.pixelSize, 0);
            _deck_cs.IBAddRemoveCards(temp_pos, false);

            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_remove_cards_negative"));
            }
        }
        else if (gea.type == AppConfig.BOOST_ANTI_GOBLIN)
        {
            Card temp_card = this._table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;
            // The count of cards to hide defaults to 2 when i_b_strength has fewer than two
            // entries. Otherwise its second entry is used.
            int cards_to_hide = 2;
            if (LevelModel.Instance.level.i_b_strength != null && LevelModel.Instance.level.i_b_strength.Length > 1)
            {
                cards_to_hide = LevelModel.Instance.level.i_b_strength[1];
            }
            _table_with_cards_cs.HideXCards(cards_to_hide, temp_card.transform.localPosition);

            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_action_flip_cards_negative_02"));
            }
        }
    }

    /// <summary>
    /// May spawn a friend helper that acts on the deck, when the current level has a configuration
    /// and the deck count hits its threshold. Random.Range with int bounds returns 0–99, so a
    /// chance of 30 fires for 30 of the 100 values. A card_threshold of 10 fires only when
    /// NumberOfRemainingCards returns 5.
    /// </summary>
    private void ShowFriendHelper()
    {
        if (AppConfig.Instance.FRIEND_HELPER.ContainsKey(LevelModel.Instance.current_level))
        {
            FriendHelperVO fh = AppConfig.Instance.FRIEND_HELPER[LevelModel.Instance.current_level];
            int random_number = UnityEngine.Random.Range(0, 100);

            if (_deck_cs.NumberOfRemainingCards() + 5 == fh.card_threshold && random_number < fh.chance)
            {
                ferry_friend_go = NGUITools.AddChild(this.gameObject, ferry_friend_helper_pf);
                // The helper is placed at a fixed local position under this object and is given
                // the deck it acts on.
                Vector3 temp_pos = new Vector3(-280f, -600f, -15f);
                ferry_friend_go.transform.localPosition = temp_pos;
                FerryFriendHelper ferry_friend_cs = ferry_friend_go.GetComponent<FerryFriendHelper>();
                ferry_friend_cs.deck = this._deck_cs;
            }
        }
    }

    /// <summary>
    /// Records or rolls back a saved-card move reported by the deck slot. A "use" event pushes a
    /// deck entry, its streak and the deck's own history. Any other type pops the last entry, or
    /// forces the next deck card when there is nothing to pop.
    /// </summary>
    private void SaveCardMove(GameEventArgs gea)
    {
        if (gea.type == "use")
        {
            this._moves_history.Add("deck");
            this._streak_history.Add(this._series_counter_cs.streak);

            this._deck_cs.AddHistoryDeck();
        }
        else
        {
            if (this._moves_history.Count > 0)
            {
                this._moves_history.RemoveAt(this._moves_history.Count - 1);
                this._streak_history.RemoveAt(this._streak_history.Count - 1);
            }
            else
            {
                this._deck_cs.ForceNextCard();
            }
        }

        // After every saved-card change, the undo button is re-synced: buy mode with no free
        // undos, and locked and greyed with an empty history.
        if (this._undo_moves < 1)
        {
            this._undo_btn.BuyMode(true);
        }

        if (this._moves_history.Count < 1)
        {
            this._first_round = true;
            this._undo_btn.click_sender.is_locked = true;
            this._undo_btn.GrayMe(true);
        }

        // Highlights are refreshed against the first open deck card, because the open card may
        // have changed.
        if (this._highlight_matched)
        {
            string open_face = _deck_cs.OpenCardsValues()[0];
            _table_with_cards_cs.HighlightMatchingCards(open_face);
        }
        if (this._highlight_deck)
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
            this._deck_cs.TurnHighlight(!movePossibility);
        }
    }

    /// <summary>
    /// An empty event type means the level result arrived and the matching end panel opens.
    /// Otherwise the type is a booster name, with int_data as an optional amount that is passed on
    /// only when positive.
    /// </summary>
    private void AppModelUpdated(GameEventArgs gea)
    {
        if (gea.type == string.Empty)
        {
            FinPanel(gea.game_succes);
        }
        else
        {
            List<string> list = new List<string>();
            list.Add(gea.type);
            if (gea.int_data > 0)
            {
                AddBoosters(list, gea.int_data);
            }
            else
            {
                AddBoosters(list);
            }

            // The unpause waits 1.5 seconds, longer than the one-second delay in AddBoostersIE, so
            // the booster is applied before play resumes.
            StartCoroutine(UnpauseAfterDelay());
        }
    }

    private System.Collections.IEnumerator UnpauseAfterDelay()
    {
        yield return new WaitForSeconds(1.5f);

        LevelModel.Instance.PauseLevel(false);
    }

    private void LevelModelUpdated(GameEventArgs gea)
    {
        // A pause-state change is acted on only when no pop-up is open. PauseGame reads is_paused
        // itself to decide between pausing and resuming.
        if (gea.action == "game_paused")
        {
            if (_pop_ups_controller_cs.ActivatedPopUps() < 1)
            {
                PauseGame();
            }
        }
    }

    /// <summary>
    /// Relays the deck's wild-card event to this object's WildCollected subscribers.
    /// </summary>
    private void Handle_deck_csWildCardCollected(GameEventArgs event_data)
    {
        if (WildCollected != null)
        {
            WildCollected(event_data.selected_card);
        }
    }

    private void AddBoosters(List<string> boosters, int param = 0)
    {
        StartCoroutine(AddBoostersIE(boosters, param));
    }

    /// <summary>
    /// Applies boosters by name after a one-second delay. Names are compared against the config
    /// constants in order, and a name that matches none of them does nothing.
    /// </summary>
    private System.Collections.IEnumerator AddBoostersIE(List<string> boosters, int param = 0)
    {
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < boosters.Count; i++)
        {
            if (boosters[i] == AppConfig.BOOST_EXTRA_CARDS)
            {
                // The pre-level extra-cards booster adds 5 random cards to the deck.
                AddCardsToDeck(5);
            }
            else if (boosters[i] == AppConfig.BOOST_EXTRA_JOKER)
            {
                _deck_cs.ExtraJoker();
            }
            else if (boosters[i] == AppConfig.BOOST_SAVE_CARD)
            {
                _deck_cs.SaveCardMode();
            }
            else if (boosters[i] == AppConfig.BOOST_EXTRA_TIME)
            {
                _level_time_cs.AddTime(60, 60);
            }
            else if (boosters[i] == AppConfig.BOOST_HIGHLIGHT_DECK)
            {
                _highlight_deck = true;
            }
            else if (boosters[i] == AppConfig.BOOST_UNDO)
            {
                // The undo booster sets the free undo count to 2 rather than adding to it.
                _undo_moves = 2;
            }
            else if (boosters[i] == AppConfig.BOOST_HIGHLIGHT_MATCHED)
            {
                _highlight_matched = true;
            }
            else if (boosters[i] == AppConfig.END_BOOST_EXTRA_CARDS)
            {
                AddCardsToDeck(AppConfig.END_EXTRA_CARDS_VALUE);
            }
            else if (boosters[i] == AppConfig.END_BOOST_EXTRA_TIME)
            {
                _level_time_cs.AddTime(AppConfig.END_EXTRA_TIME_VALUE);
            }
            else if (boosters[i] == AppConfig.Instance.FRIEND_BOOST_EXTRA_CARDS)
            {
                // Friend-given extra cards use the amount passed from AppModelUpdated. If the
                // event's int_data was 0, param keeps its default of 0 and no cards are added.
                AddCardsToDeck(param);
            }
            //Additional boosters
            else if (boosters[i] == AppConfig.BOOST_UNLOCK_ALL_SLOTES)
            {
                // Unlocking all slots opens a deck slot twice and disables key cards on the table.
                _deck_cs.OpenSlot();
                _deck_cs.OpenSlot();

                _table_with_cards_cs.DisableKeyCards();
            }
            else if (boosters[i] == AppConfig.BOOST_START_WITH_JOKER)
            {
                _deck_cs.StartWithJoker();
            }
            else if (boosters[i] == AppConfig.BOOST_ADD_JOKERS)
            {
                // Adds two jokers with colour 0 through the same ExtraCards path used for extra
                // cards.
                string[] temp_jokers_arr = { CardOperations.JOKER, CardOperations.JOKER };
                int[] jokers_colors = { 0, 0 };
                _deck_cs.ExtraCards(temp_jokers_arr, jokers_colors);
            }
            else if (boosters[i] == AppConfig.BOOST_ADD_CARDS_AND_JOKERS)
            {
                // A combined booster: two random cards followed by one joker.
                AddCardsToDeck(2);

                string[] temp_jokers_arr = { CardOperations.JOKER };
                int[] jokers_colors = { 0 };
                _deck_cs.ExtraCards(temp_jokers_arr, jokers_colors);
            }
        }
    }

    /// <summary>
    /// Removes a table card in blitz without moving it to a deck slot. Its children are uncovered,
    /// a key card opens a slot, points are added at 1.5 times POINTS_UNIT in blitz, and the table
    /// is checked for completion. No undo history is recorded.
    /// </summary>
    public void KillCardBlitz(Card c)
    {
        c.killed = true;
        for (int i = 0; i < c.childs_ids.Count; i++)
        {
            _table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
        }

        if (c.Key)
        {
            _deck_cs.OpenSlot();
        }

        NGUITools.SetActive(c.gameObject, false);
        AddPointsEventArgs points_args = new AddPointsEventArgs();
        points_args.points_to_add = AppConfig.Instance.POINTS_UNIT;

        if (LevelModel.Instance.level.mode == "blitz")
        {
            points_args.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
        }

        points_args.selected_card = c;
        points_args.points_type = "table";
        AddPoints(points_args);

        _game_over = _table_with_cards_cs.CheckGameOver();

        if (_game_over)
        {
            TableFinished();
        }
    }

    /// <summary>
    /// Removes a table card outside the normal match path; the wild-card and elf branches of
    /// CheckMatch call it. It pushes nothing to _moves_history and does not touch the streak, so
    /// UndoCore cannot reverse it on its own.
    /// </summary>
    public void KillCard(Card c, bool totalKill = false)
    {
        Debug.Log("[Game] [KillCard] " + c.name + " | c.IsWoodMode() = " +c.IsWoodMode());
        // A cobwebbed card only loses its cobweb on the first hit and stays on the table.
        // totalKill, passed by the elf booster, continues to remove it in the same call.
        if (c.Cobweb())
        {
            c.CureCobweb();
            _table_with_cards_cs.Active_cobweb_cards_quantity -= 1;

            hudGame.CheckCureBoostersActual();

            if (!totalKill) return;
        }

        c.killed = true;
        // Each goal card removed lowers the active goal count that CheckRealization requires to
        // reach zero.
        if (c.Goal())
        {
            LevelModel.Instance.active_goal_cards--;

            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goldcard"));
            }
        }

        for (int i = 0; i < c.childs_ids.Count; i++)
        {
            _table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
        }

        // Cure cards clear their effect across the table once, then switch off their own cure flag
        // so the effect is not applied a second time.
        if (c.Wax_cure())
        {
            _table_with_cards_cs.CureWax();
            c.TurnWaxCure(false);
        }

        if (c.Infected_cure())
        {
            _table_with_cards_cs.CureInfected(c);
            c.TurnInfectedCure(false);
        }

        if (c.Sand_cure())
        {
            _table_with_cards_cs.CureSand(c);
            c.TurnSandCure(false);
        }

        if (c.Ice_cure())
        {
            _table_with_cards_cs.CureIce(c);
            c.TurnIceCure(false);
        }

        // While wood is not cured, the removed card's id is dropped from the container's wood
        // list. Only the first occurrence is removed, and nothing happens if the id is absent.
        if (!LevelModel.Instance.wood_cured)
        {
            if (_table_with_cards_cs._tcc_cs.wood_cards.Count > 0)
            {
                int wood_index = -1;

                for (int i = 0; i < this._table_with_cards_cs._tcc_cs.wood_cards.Count; i++)
                {
                    if (c.id == _table_with_cards_cs._tcc_cs.wood_cards[i])
                    {
                        wood_index = i;
                        break;
                    }
                }
                Debug.Log("wood found card = "+ wood_index);
                if (wood_index > -1)
                {
                    _table_with_cards_cs._tcc_cs.wood_cards.RemoveAt(wood_index);
                }
            }            
        }

        AddPointsEventArgs points_args = new AddPointsEventArgs();
        points_args.points_to_add = AppConfig.Instance.POINTS_UNIT;
        points_args.selected_card = c;
        points_args.points_type = "table";
        AddPoints(points_args);

        // Clearing the table through this path also finishes the level through TableFinished.
        _game_over = _table_with_cards_cs.CheckGameOver();

        if (_game_over)
        {
            TableFinished();
        }

        hudGame.CheckCureBoostersActual();
        // An incidental-booster card fires its bonus when removed, and every removal advances the
        // controller's counter.
        if (c._ib_mode)
        {
            _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().ExecuteBonus();
        }
        _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().IncreaseCounter();

        if (c.Key)
        {
            _deck_cs.OpenSlot();
        }
    }

    /// <summary>
    /// Lets the deck take a collected wild card as its next card, and drops that face from the
    /// collected list.
    /// </summary>
    public void WildCardUsed(Card c)
    {
        _deck_cs.NextCardWild(c);

        for (int i = 0; i < this._collected_wild_cards.Count; i++)
        {
            if (this._collected_wild_cards[i] == c.getFace())
            {
                this._collected_wild_cards.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Public refresh of the matched-card highlight against the first open deck card, for other
    /// components to call after they change the deck.
    /// </summary>
    public void HighlightMatchedCards()
    {
         if (this._highlight_matched)
        {
            string open_face = this._deck_cs.OpenCardsValues()[0];
            this._table_with_cards_cs.HighlightMatchingCards(open_face);
        }
    }

    /// <summary>
    /// Appends random cards to the deck. The counter is shown and both end buttons hidden, because
    /// play can continue.
    /// </summary>
    private void AddCardsToDeck(int quantity)
    {
        string[] faces_arr = cardOperations.generateRandomFaces(quantity);
        int[] colors_arr = cardOperations.generateRandomColors(quantity);
        this._deck_cs.ExtraCards(faces_arr, colors_arr);

        NGUITools.SetActive(this._deck_cs.deck_counter_go, true);
        NGUITools.SetActive(this.end_level_btn_go, false);
        NGUITools.SetActive(this.buy_cards_btn_go, false);
    }

    /// <summary>
    /// Applies the current LevelModel pause state. When paused, the timer and incidental boosters
    /// stop. Otherwise, with no pop-up open, they resume once the deal animation is done. If the
    /// deck still has cards, the counter and highlights are restored, or the deal animation starts
    /// if it has not yet run, and the first-round and level-3 tutorials may appear.
    /// </summary>
    private void PauseGame()
    {
        if (LevelModel.Instance.is_paused)
        {
            this._level_time_cs.Pause();
            this._table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().Pause = true;
        }
        else
        {
            // Any open pop-up keeps the game effectively paused even though the model says
            // otherwise.
            if (_pop_ups_controller_cs.ActivatedPopUps() > 0)
            {
                return;
            }
            
            if (this._table_with_cards_cs.Start_animation_finished)
            {
                this._level_time_cs.Resume();
                this._table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().Pause = false;
            }

            if (this._deck_cs.NumberOfRemainingCards() >=1)
            {
                if (this._table_with_cards_cs.Start_animation_finished)
                {
                    NGUITools.SetActive(this._deck_cs.deck_counter_go, true);
                    
                    NGUITools.SetActive(this.end_level_btn_go, false);
                    NGUITools.SetActive(this.buy_cards_btn_go, false);

                    if (this._highlight_deck)
                    {
                        bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
                        this._deck_cs.TurnHighlight(!movePossibility);
                    }
                }
                else
                {
                    // The first unpause of a puzzle level starts the table deal animation and
                    // shows the task icons. Later unpauses find Start_animation_finished set and
                    // skip this.
                    StartCoroutine(this._table_with_cards_cs.ShowCardsAnimation());
                    this._task_info_cs.ShowIcons();
                }

                if (_first_round && this._table_with_cards_cs.Start_animation_finished)
                {
                    Tut_2_6();

                }

                // The level-3 hint to click any card appears once, guarded by its tutorial
                // counter.
                if (LevelModel.Instance.current_level == 3 && !LevelModel.Instance.is_paused
                    && _table_with_cards_cs.Start_animation_finished && _tut_counter[3] < 1)
                {
                    _tut_counter[3]++;
                    GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                    _tutorials_views.Add(temp_go);
                    TutorialView tempTV = temp_go.GetComponent<TutorialView>();
                    string temp_text = TextUtil.Instance.GetText("arrow_tut_3");

                    tempTV.DressMe(temp_text, 3, table_with_cards);
                }
            }
        }
    }

    private void Tut_17()
    {
    }

    /// <summary>
    /// Blitz tutorial for level 11 only. On each call it shows the first unseen step whose
    /// condition holds and returns, in this order: matching card, deck when no move exists, key
    /// card, time line, time counter. A step whose condition fails is retried on a later call.
    /// </summary>
    public void Tut_Blitz()
    {
        if (LevelModel.Instance.current_level != 11) return;

        GameObject tempGO;
        TutorialView tempTV;
        string temp_text;

        if (!blitzTutorialShown.ContainsKey("matched_card"))
        {
            List<Card> matched_cards_list = this._table_with_cards_cs.MatchingCards(this._deck_cs.OpenCardsValues()[0]);

            // This step is shown only when some table card matches the first open deck card, and
            // the arrow points at the first such card.
            if (matched_cards_list.Count > 0)
            {
                this.RemoveAllTutorialViews();
                tempGO = NGUITools.AddChild(this.table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(tempGO);
                tempTV = tempGO.GetComponent<TutorialView>();
                temp_text = TextUtil.Instance.GetText("arrow_tut_10_A");

                tempTV.DressMe(temp_text, 22, matched_cards_list[0].gameObject);
                blitzTutorialShown["matched_card"] = true;
                return;
            }
        }

        if (!blitzTutorialShown.ContainsKey("deck"))
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());

            if (!movePossibility)
            {
                RemoveAllTutorialViews();
                tempGO = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                _tutorials_views.Add(tempGO);
                tempTV = tempGO.GetComponent<TutorialView>();
                temp_text = TextUtil.Instance.GetText("arrow_tut_10_B");

                tempTV.DressMe(temp_text, 23, this.deck);
                blitzTutorialShown["deck"] = true;
                return;
            }
        }

        // The key-card step clears current views even when no visible key card exists. In that
        // case it does not return and falls through to the time-line step in the same call.
        if (!blitzTutorialShown.ContainsKey("key_card"))
        {
            RemoveAllTutorialViews();
            TableCardsContainer temp_tccs = _table_with_cards_cs.table_cards_container.GetComponent<TableCardsContainer>();
            List<Card> currentCards = temp_tccs.VisibleCards();
            Card keyCard = null;

            for (int i = 0; i < currentCards.Count; i++)
            {
                if (currentCards[i].IsKeyMode())
                {
                    keyCard = currentCards[i];
                    break;
                }
            }

            if (keyCard != null)
            {
                tempGO = NGUITools.AddChild(this.table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(tempGO);
                tempTV = tempGO.GetComponent<TutorialView>();
                temp_text = TextUtil.Instance.GetText("arrow_tut_10_D");

                tempTV.DressMe(temp_text, 21, keyCard.gameObject);
                blitzTutorialShown["key_card"] = true;
                return;
            }
        }

        if (!blitzTutorialShown.ContainsKey("time_line"))
        {
            RemoveAllTutorialViews();
            TableCardsContainer temp_tccs = _table_with_cards_cs.table_cards_container.GetComponent<TableCardsContainer>();
            tempGO = NGUITools.AddChild(this.table_with_cards, tutorial_view_pf);
            _tutorials_views.Add(tempGO);
            tempTV = tempGO.GetComponent<TutorialView>();
            temp_text = TextUtil.Instance.GetText("arrow_tut_10_C");

            // This step needs both a blitz card from the container and its time line as targets.
            tempTV.DressMe(temp_text, 20, temp_tccs.GetBlitzCardForTutorial().gameObject, temp_tccs.time_line.gameObject);
            blitzTutorialShown["time_line"] = true;
            return;
        }

        if (!blitzTutorialShown.ContainsKey("time_counter"))
        {
            RemoveAllTutorialViews();
            tempGO = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
            _tutorials_views.Add(tempGO);
            tempTV = tempGO.GetComponent<TutorialView>();
            temp_text = TextUtil.Instance.GetText("arrow_tut_10_E");

            tempTV.DressMe(temp_text, 24, this.deck);
            blitzTutorialShown["time_counter"] = true;
            return;
        }
    }

    /// <summary>
    /// Shows the two incidental-booster tutorials when the booster card differs from the one last
    /// pointed at and is not null. Both arrows point at that card, and the remembered card is
    /// updated even when it becomes null.
    /// </summary>
    private void Tut_13_14()
    {
        if (_ib_card != _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card)
        {
            _ib_card = _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().I_b_card;

            if (_ib_card != null)
            {
                GameObject temp_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = TextUtil.Instance.GetText("arrow_tut_13");

                temp_tut_view.DressMe(temp_text, 13, table_with_cards, _ib_card.gameObject);

                temp_go = NGUITools.AddChild(table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                temp_tut_view = temp_go.GetComponent<TutorialView>();
                temp_text = TextUtil.Instance.GetText("arrow_tut_14");

                temp_tut_view.DressMe(temp_text, 14, table_with_cards, _ib_card.gameObject);
            }
        }
    }

    private void Tut_2_6()
    {
        // A negative selected card id on the deck ends this method before OpenCardsValues()[0] is
        // read.
        if (_deck_cs._selected_card_id < 0)
        {
            return;
        }
        List<Card> matched_cards_list = this._table_with_cards_cs.MatchingCards(this._deck_cs.OpenCardsValues()[0]);

        // Level 1 points at a matching table card if there is one, otherwise at the deck. Levels
        // 2–3 do the same with a text-less arrow for the match. Levels 4–5 point at the deck only
        // when no move is possible.
        if (LevelModel.Instance.current_level == 1)
        {
            if (matched_cards_list.Count > 0)
            {
                GameObject temp_go = NGUITools.AddChild(this.table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = TextUtil.Instance.GetText("arrow_tut_1");

                temp_tut_view.DressMe(temp_text, 1, this.table_with_cards, matched_cards_list[0].gameObject);
            }
            else
            {
                GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = TextUtil.Instance.GetText("arrow_tut_2");

                temp_tut_view.DressMe(temp_text, 2, this.deck);
            }
        }
        else if (LevelModel.Instance.current_level < 4)
        {
            if (matched_cards_list.Count > 0)
            {
                GameObject temp_go = NGUITools.AddChild(this.table_with_cards, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = string.Empty;

                temp_tut_view.DressMe(temp_text, 18, this.table_with_cards, matched_cards_list[0].gameObject);
            }
            else
            {
                GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = TextUtil.Instance.GetText("arrow_tut_2");

                temp_tut_view.DressMe(temp_text, 2, this.deck);
            }
        }
        else if (LevelModel.Instance.current_level < 6)
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
            if (!movePossibility)
            {
                GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = string.Empty;

                temp_tut_view.DressMe(temp_text, 19, this.deck);
            }
        }

        // Level 5 also shows a deck-and-joker hint once when no move is possible, guarded by the
        // counter for key 6.
        if (LevelModel.Instance.current_level == 5)
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
            if (!movePossibility && _tut_counter[6] < 1)
            {
                _tut_counter[6]++;
                GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = TextUtil.Instance.GetText("arrow_tut_6");

                temp_tut_view.DressMe(temp_text, 6, this.deck, _deck_cs.joker_container);
            }
        }
    }

    /// <summary>
    /// Destroys every tutorial view spawned so far and starts a new, empty list. Almost every
    /// player action calls this first, so at most one round of hints is on screen.
    /// </summary>
    private void RemoveAllTutorialViews()
    {
        for (int i = 0; i < _tutorials_views.Count; i++)
        {
            Destroy(_tutorials_views[i]);
        }
        _tutorials_views = new List<GameObject>();
    }

    /// <summary>
    /// Reports task 4 when the streak completes in bonus mode. In blitz the counter's own flag is
    /// ignored: bonus mode is true only on the player's furthest level, and only when no stars are
    /// stored for the level before it.
    /// </summary>
    private void StreakTaskCompleted()
    {
        bool bonus_mode = this._series_counter_cs.bonus_mode;
        if (LevelModel.Instance.level.mode == "blitz")
        {
            bonus_mode = false;
            if (PlayerModel.Instance.player.max_level == PlayerModel.Instance.player.current_level)
            {
                if (PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.current_level - 1))
                {
                    bonus_mode = false;
                } else
                {
                    bonus_mode = true;
                }
            }
        }

        if (bonus_mode)
        {
            _task_info_cs.TaskCompleted(4);
        }
    }

    private void TaskTimeCompleted()
    {
        _task_info_cs.TaskCompleted(2);
    }

    /// <summary>
    /// Handles a new open deck card. A draw that resets the series pushes a "deck" history entry
    /// with the old streak, resets the streak to 0, may unlock undo and flag a missed move, and may
    /// add wood. Highlights, tutorials and the friend helper are refreshed in every case.
    /// </summary>
    private void NextCard(NextCardEventArgs ev_data)
    {
        RemoveAllTutorialViews();

        if (ev_data.reset_series)
        {
            // The pushes are null-guarded because the deck can raise this event before StartIE has
            // created the lists.
            if (_moves_history != null) this._moves_history.Add("deck");
            if (_undo_btn != null)
            {
                _undo_btn.GrayMe(false);
            }
            if (_streak_history != null) this._streak_history.Add(this._series_counter_cs.streak);

            _cards_in_a_row = 0;
            LevelModel.Instance.streak = _cards_in_a_row;

            _series_counter_cs.UpdateStreak(_cards_in_a_row);
        }
        if (_highlight_matched)
        {
            _table_with_cards_cs.HighlightMatchingCards(ev_data.card_value);
        }
        // The first draw unlocks the undo button. If the previous open card still had a table
        // match, the button blinks and a missed-move sound plays.
        if (_undo_booster && ev_data.reset_series)
        {
            if (_first_round)
            {
                ClickSender cs = this.undo_btn_go.GetComponent<ClickSender>();
                cs.is_locked = false;
                this._undo_btn.BuyMode(false);
                if (this._undo_moves < 1)
                {
                    this._undo_btn.BuyMode(true);
                }
                this._undo_btn.GrayMe(false);
            }
            if (ev_data.check_missed_move)
            {
                bool missed = _table_with_cards_cs.CheckMissedMove(ev_data.prev_card_value);
                if (missed)
                {
                    this._undo_btn.Blink();

                    if (_pop_ups_controller_cs.Audio_Source != null)
                    {
                        _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("missed-move"));
                    }
                }
            }
        }
        // Blitz checks moves against all open deck values, while puzzle checks only the newly
        // drawn card's value.
        if (LevelModel.Instance.level.mode == "blitz")
        {
            this.Tut_Blitz();
            if (this._highlight_deck)
            {
                bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(ev_data.cards_values);
                this._deck_cs.TurnHighlight(!movePossibility);
            }
        }
        else
        {
            if (this._highlight_deck)
            {
                List<string> open_faces = new List<string>();
                open_faces.Add(ev_data.card_value);
                bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(open_faces);
                this._deck_cs.TurnHighlight(!movePossibility);
            }
        }

        // A reset draw adds a wood piece while wood is uncured and below the level's quantity. The
        // history entry just pushed is relabelled "deck wood", so that undo also removes the
        // piece. This relabel relies on the "deck" push above having happened in the same call.
        if (ev_data.reset_series && !LevelModel.Instance.wood_cured && LevelModel.Instance.actual_wood_pieces < LevelModel.Instance.level.quantity_of_wood_pieces)
        {
            _moves_history[_moves_history.Count - 1] = "deck wood";
            LevelModel.Instance.actual_wood_pieces++;

            _table_with_cards_cs.AddWood();
        }

        Tut_2_6();

        // Every drawn card with value "A" spawns tutorial view 5 at slot_1. No counter limits how
        // often it appears.
        if (ev_data.card_value == "A")
        {
            GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
            _tutorials_views.Add(temp_go);
            TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
            string temp_text = TextUtil.Instance.GetText("arrow_tut_5");

            temp_tut_view.DressMe(temp_text, 5, this.deck, _deck_cs.slot_1.gameObject);
        }

        ShowFriendHelper();
    }

    /// <summary>
    /// Keeps history in step when the deck swaps its open card. "remove" pops the last entry and
    /// re-syncs the undo button as SaveCardMove does. Any other value pushes a "deck" entry with
    /// the current streak.
    /// </summary>
    private void OpenCardReplaced(NextCardEventArgs ev_data)
    {
        RemoveAllTutorialViews();
        if (ev_data.add_remove == "remove")
        {
            if (this._moves_history.Count > 0)
            {
                this._moves_history.RemoveAt(this._moves_history.Count - 1);
                this._streak_history.RemoveAt(this._streak_history.Count - 1);
            }
            if (this._undo_moves < 1)
            {
                _undo_btn.BuyMode(true);
            }
            if (this._moves_history.Count < 1)
            {
                this._first_round = true;
                this._undo_btn.click_sender.is_locked = true;
                this._undo_btn.GrayMe(true);
            }
        }
        else
        {
            if (_moves_history != null) this._moves_history.Add("deck");
            if (_undo_btn != null)
            {
                _undo_btn.GrayMe(false);
            }
            this._streak_history.Add(this._series_counter_cs.streak);
        }

        if (this._highlight_matched)
        {
            _table_with_cards_cs.HighlightMatchingCards(ev_data.card_value);
        }
        if (this._highlight_deck)
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
            this._deck_cs.TurnHighlight(!movePossibility);
        }

        Tut_2_6();
    }

    /// <summary>
    /// Blitz table click. A non-zero slot id from the deck means the card matches. The card is then
    /// killed, counted in the streak, its children uncovered, and it is flown to that slot above
    /// every table card. Points are added, the time-line bonus may extend the timer, and the table
    /// is checked for completion. No undo history is kept in blitz.
    /// </summary>
    private void CheckMatchBlitz(Card c)
    {
        RemoveAllTutorialViews();

        int slot_id = this._deck_cs.CheckComparedCards(c);
        if (slot_id != 0)
        {
            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
            }

            c.killed = true;
            _cards_in_a_row++;
            for (int i = 0; i < c.childs_ids.Count; i++)
            {
                _table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
            }

            // The target is the card's position moved left by 75 and up by half the screen height
            // less 55. With dialogsMulty 1, pixelSize 1 and a 768-pixel screen, that is x − 75 and
            // y + 329.
            Vector3 final_pos_deck = c.transform.localPosition - new Vector3(75f* AppConfig.Instance.dialogsMulty, -UnityEngine.Screen.height * 0.5f * AppConfig.Instance.pixelSize + 55f * AppConfig.Instance.dialogsMulty, 0);

            int temp_depth = _table_with_cards_cs.max_depth + 100;

            _deck_cs.AddAndMoveCardToSlot(c, final_pos_deck, slot_id, temp_depth);
            // A key card opens a slot only while the deck still has cards.
            if (c.Key)
            {
                if (_deck_cs.NumberOfRemainingCards() > 0)
                {
                    _deck_cs.OpenSlot();
                }
            }
            NGUITools.SetActive(c.gameObject, false);
            AddPointsEventArgs points_args = new AddPointsEventArgs();
            points_args.points_to_add = AppConfig.Instance.POINTS_UNIT;

            if (LevelModel.Instance.level.mode == "blitz")
            {
                points_args.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
            }

            points_args.selected_card = c;
            points_args.points_type = "table";
            AddPoints(points_args);

            if (_table_with_cards_cs.CheckTimeLine())
            {
                _level_time_cs.AddTime(LevelModel.Instance.level.time_bonus);
            }
            _game_over = _table_with_cards_cs.CheckGameOver();

            if (_game_over)
            {
                TableFinished();
            }
        }

        // The streak is pushed on a miss too. It only drops back to 0 when NextCard resets it.
        this._series_counter_cs.UpdateStreak(_cards_in_a_row);
        bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());

        if (this._highlight_deck)
        {
            this._deck_cs.TurnHighlight(!movePossibility);
        }

        this.Tut_Blitz();
    }

    /// <summary>
    /// Public hook: grants the level's time bonus whenever the table reports its time line
    /// satisfied.
    /// </summary>
    public void CheckTimeLine()
    {
        if (_table_with_cards_cs.CheckTimeLine())
        {
            _level_time_cs.AddTime(LevelModel.Instance.level.time_bonus);
        }
    }

    /// <summary>
    /// Public refresh of both highlight boosters. The move check runs even when only the
    /// matched-card highlight is active.
    /// </summary>
    public void CheckHightLights()
    {
        if (this._highlight_matched)
        {
            string open_face = this._deck_cs.OpenCardsValues()[0];
            this._table_with_cards_cs.HighlightMatchingCards(open_face);
        }
        bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
        if (this._highlight_deck)
        {
            this._deck_cs.TurnHighlight(!movePossibility);
        }
    }

    /// <summary>
    /// Puzzle table click, handled in priority order: wild card, then armed elf booster, then a
    /// normal match judged by the deck's slot id, where 0 is a miss. Matches push history and
    /// streak for undo, apply cures and wood, score, fly the card to the deck and check for a
    /// cleared table. The highlights then refresh, and a deferred check may end the level when the
    /// deck is exhausted.
    /// </summary>
    private void CheckMatch(Card c)
    {
        RemoveAllTutorialViews();

        int slot_id = this._deck_cs.CheckComparedCards(c);

        // Reset so the cleared-table check below always runs for this click.
        this._game_over = false;

        // A wild card is collected whether or not it matches. It is recorded as a "wild_card" move
        // with its face, parked at a fixed screen offset, announced through WildCollected, then
        // removed through KillCard.
        if (c.Wild())
        {
            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wildcard"));
            }
            

            GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
            _tutorials_views.Add(temp_go);
            TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
            string temp_text = TextUtil.Instance.GetText("arrow_tut_12");

            temp_tut_view.DressMe(temp_text, 12, this.deck);

            this._moves_history.Add("wild_card");
            this._undo_btn.GrayMe(false);

            this._streak_history.Add(this._series_counter_cs.streak);
            this._cards_killed.Add(c);

            this._collected_wild_cards.Add(c.getFace());

            Vector3 final_pos_deck = new Vector3(UnityEngine.Screen.width * 0.4f, -UnityEngine.Screen.height / 2f, 0);

            c.transform.localPosition = final_pos_deck;

            if (WildCollected != null)
            {
                WildCollected(c);
            }

            NGUITools.SetActive(c.gameObject, false);
            // The depth is restored before the kill, so an undo that reactivates the card shows it
            // at its original depth.
            c.SetDepth(c.prev_min_depth);
            KillCard(c);

            Tut_2_6();

            ShowFriendHelper();
        }
        else if (this.elf_booster)
        {
            this._table_with_cards_cs.ViewfindersMode(false);
            c.ViewfinderMode(true);

            OnDemandBooster elf_cs = this.hudGame.elf.GetComponent<OnDemandBooster>();
            elf_cs.ShowAction();
            this.elf_booster = false;

            if (_pop_ups_controller_cs.Audio_Source != null)
            {
                _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("elf"));
            }

            GameObject temp_go = NGUITools.AddChild(this.gameObject, elf_anim_pf);
            Vector3 temp_pos = c.gameObject.transform.localPosition;
            temp_pos.y += ((AppConfig.Instance.screenHeight * 0.5f * AppConfig.Instance.pixelSize) - this.gameObject.transform.localPosition.y);
            temp_pos.y += AppConfig.Instance.card_height * 0.9f * AppConfig.Instance.pixelSize;
            temp_pos.z = -2;
            temp_go.transform.localPosition = temp_pos;
            temp_go.transform.localScale = temp_go.transform.localScale * 1.5f;

            hudGame.boostersIsAllowed = true;

            c.FadeAway(1f);
            // totalKill removes even a cobwebbed card. No undo history is pushed for an elf kill.
            KillCard(c, true);
        }
        else
        {
            if (slot_id != 0)
            {
                if (_pop_ups_controller_cs.Audio_Source != null)
                {
                    _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
                }

                // The first match in puzzle mode unlocks the undo button, in buy mode if no free
                // undos remain.
                if (this._first_round && LevelModel.Instance.level.mode == "puzzle")
                {
                    this._undo_btn.click_sender.is_locked = false;
                    this._undo_btn.BuyMode(false);
                    if (this._undo_moves < 1)
                    {
                        this._undo_btn.BuyMode(true);
                    }
                    this._undo_btn.GrayMe(false);
                    this._first_round = false;
                }

                // Streak and card are pushed before the cobweb branch, so both branches leave the
                // three undo lists in step with the move tag each adds.
                this._streak_history.Add(this._series_counter_cs.streak);
                this._cards_killed.Add(c);

                // A cobwebbed card stays on the table. Matching it only removes the cobweb and
                // advances the deck twice, recorded as "table double".
                if(c.Cobweb())
                {
                    c.CureCobweb();
                    _table_with_cards_cs.Active_cobweb_cards_quantity -= 1;
                    this._deck_cs.NextCardDouble();

                    this._moves_history.Add("table double");
                    this._undo_btn.GrayMe(false);
                }
                else
                {
                    c.killed = true;
                    if (_moves_history != null) this._moves_history.Add("table killed");
                    // The deck keeps its own history so that its UndoMove can take the card back
                    // out of the slot.
                    if (_deck_cs != null) this._deck_cs.Moves_history.Add("table");
                    if (_undo_btn != null)
                    {
                        this._undo_btn.GrayMe(false);
                    }
                    _cards_in_a_row++;

                    if (c.Goal())
                    {
                        if (_pop_ups_controller_cs.Audio_Source != null)
                        {
                            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("goldcard"));
                        }
                        LevelModel.Instance.active_goal_cards--;
                    }

                    for (int i = 0; i < c.childs_ids.Count; i++)
                    {
                        _table_with_cards_cs.UncoverNextCard(c.childs_ids[i]);
                    }

                    if (c.Wax_cure())
                    {
                        _table_with_cards_cs.CureWax();
                        c.TurnWaxCure(false);
                    }

                    if (c.Infected_cure())
                    {
                        _table_with_cards_cs.CureInfected(c);
                        c.TurnInfectedCure(false);

                        if (_pop_ups_controller_cs.Audio_Source != null)
                        {
                            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("moss-cure"));
                        }
                    }

                    if (c.Sand_cure())
                    {
                        _table_with_cards_cs.CureSand(c);
                        c.TurnSandCure(false);
                    }

                    if (c.Ice_cure())
                    {
                        _table_with_cards_cs.CureIce(c);
                        c.TurnIceCure(false);
                    }

                    // While wood pieces exist, each normal match cures one. The entry is
                    // relabelled "table wood" so UndoCore can add the piece back.
                    if (LevelModel.Instance.actual_wood_pieces > 0)
                    {
                        _moves_history[_moves_history.Count - 1] = "table wood";

                        _table_with_cards_cs.CureWood();
                        LevelModel.Instance.actual_wood_pieces--;
                    }
                    AddPointsEventArgs points_args = new AddPointsEventArgs();
                    points_args.points_to_add = AppConfig.Instance.POINTS_UNIT;

                    if (LevelModel.Instance.level.mode == "blitz")
                    {
                        points_args.points_to_add = AppConfig.Instance.POINTS_UNIT * 1.5f;
                    }

                    points_args.selected_card = c;
                    points_args.points_type = "table";
                    AddPoints(points_args);

                    c.CardMatchAnim();

                    Vector3 final_pos_deck = c.transform.localPosition - new Vector3(75f * AppConfig.Instance.dialogsMulty, -UnityEngine.Screen.height * 0.5f * AppConfig.Instance.pixelSize + 55f * AppConfig.Instance.dialogsMulty, 0);

                    int temp_depth = _table_with_cards_cs.max_depth + 100;

                    // Puzzle uses the slot-less overload with the same target offset as blitz.
                    _deck_cs.AddAndMoveCardToSlot(c, final_pos_deck, temp_depth);

                    if (c.Key)
                    {
                        _deck_cs.OpenSlot();
                    }

                    NGUITools.SetActive(c.gameObject, false);

                    if (!_game_over)
                    {
                        _game_over = _table_with_cards_cs.CheckGameOver();
                    } 

                    if (_game_over)
                    {
                        TableFinished();
                    }

                    if (c._ib_mode)
                    {
                        _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().ExecuteBonus();
                    }
                    _table_with_cards_cs.i_b_controller_go.GetComponent<IncidentalBoosterController>().IncreaseCounter();

                    // The incidental-booster tutorials appear only while the game continues. A
                    // cleared table removes all hints instead.
                    if (!_game_over)
                    {
                        this.Tut_13_14();
                    }
                    else
                    {
                        RemoveAllTutorialViews();
                    }
                }

                ShowFriendHelper();

                // As in KillCard, the matched card's id is dropped from the wood list while wood
                // is uncured.
                if (!LevelModel.Instance.wood_cured)
                {
                    if (_table_with_cards_cs._tcc_cs.wood_cards.Count > 0)
                    {
                        int wood_index = -1;

                        for (int i = 0; i < this._table_with_cards_cs._tcc_cs.wood_cards.Count; i++)
                        {
                            if (c.id == _table_with_cards_cs._tcc_cs.wood_cards[i])
                            {
                                wood_index = i;
                                break;
                            }
                        }
                        
                        Debug.Log("wood found card = "+ wood_index);
                        if (wood_index > - 1)
                        {
                            _table_with_cards_cs._tcc_cs.wood_cards.RemoveAt(wood_index);
                        }
                    }
                }
                hudGame.CheckCureBoostersActual();
            }
            else
            {
                // A miss only shakes the card and plays a sound. The streak count is not changed
                // here.
                c.ShakeMe();
                if (_pop_ups_controller_cs.Audio_Source != null)
                {
                    _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("click-wrong-card"));
                }
            }

            this._series_counter_cs.UpdateStreak(_cards_in_a_row);

            Tut_2_6();

            // On level 3 the first click shows a one-time hint at the task panel. The view is
            // exposed as taskClickTutorial so other components can reach it.
            if (LevelModel.Instance.current_level == 3 && _tut_counter[4] < 1)
            {
                _tut_counter[4]++;
                GameObject temp_go = NGUITools.AddChild(this.gameObject, tutorial_view_pf);
                _tutorials_views.Add(temp_go);
                taskClickTutorial = temp_go;
                TutorialView temp_tut_view = temp_go.GetComponent<TutorialView>();
                string temp_text = TextUtil.Instance.GetText("arrow_tut_4");

                temp_tut_view.DressMe(temp_text, 4, this.task_info);
            }
        }

        // Highlights are skipped once the game is over, but the move possibility is still computed
        // for the deferred deck check.
        if (this._highlight_matched && !_game_over)
        {
            string open_face = this._deck_cs.OpenCardsValues()[0];
            this._table_with_cards_cs.HighlightMatchingCards(open_face);
        }
        bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
        if (this._highlight_deck && !_game_over)
        {
            this._deck_cs.TurnHighlight(!movePossibility);
        }

        // The deck check runs one frame later, after the deck has updated from this click.
        StartCoroutine(CheckDeckFinished(movePossibility));
    }

    /// <summary>
    /// Ends the level when the deck reports a negative remaining count, no move exists, the game is
    /// not already over, no wild card waits in the cubby, and the player cannot afford the wizard
    /// booster. For example, 50 cash against a wizard price of 80 ends the level, while 100 cash
    /// leaves it open.
    /// </summary>
    private System.Collections.IEnumerator CheckDeckFinished(bool movePossibility)
    {
        yield return new WaitForEndOfFrame();

        if (this._deck_cs.NumberOfRemainingCards() < 0)
        {
            if (!movePossibility)
            {
                if (!_game_over)
                {
                    if (!hudGame.wild_cards_cubby.IsAnyCardExists())
                    {
                        int playerCash = PlayerModel.Instance.player.cash;
                        int wizardCost = AppModel.Instance.items_library[AppConfig.BOOST_WIZARD].price;

                        if (playerCash < wizardCost)
                        {
                            DeckFinished();
                        }
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Tween-finished handler for a wild card flight. It raises WildCollected, detaches itself so
    /// it fires once per tween, hides the card and restores its depth.
    /// </summary>
    private void WildCardMoved(UITweener tween)
    {
        if (tween != null)
        {
            if (WildCollected != null)
            {
                WildCollected(tween.gameObject.GetComponent<Card>());
            }

            tween.onFinished -= WildCardMoved;
            NGUITools.SetActive(tween.gameObject, false);
            Card temp_card = tween.gameObject.GetComponent<Card>();
            temp_card.SetDepth(temp_card.prev_min_depth);
        }
    }

    /// <summary>
    /// Completing every task ends the level only when the score already reaches the one-star
    /// threshold.
    /// </summary>
    private void AllTasksCompleted()
    {
        if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[0])
        {
            GameOver();
        }
    }

    /// <summary>
    /// Reacts to the timer running out, ignored if the level is already paused. Blitz computes the
    /// summary and goes straight to FinPanel. Puzzle first fails task 2, then offers the
    /// end-booster panel for extra time with the computed success.
    /// </summary>
    private void TimeFinished()
    {
        int final_score = 0;

        if (LevelModel.Instance.level.mode == "blitz")
        {
            if (!LevelModel.Instance.is_paused)
            {
                LevelModel.Instance.time_finished = true;
                final_score = LevelSummary();

                bool succes = CheckRealization();
                if (succes)
                {
                    // The bonus-adjusted score from LevelSummary replaces the live score only when
                    // the level counts as won.
                    LevelModel.Instance.score = final_score;
                    points.SetPoints(LevelModel.Instance.score.ToString());
                }

                LevelModel.Instance.PauseLevel(true);
                FinPanel(succes);
            }
        }
        else
        {
            _task_info_cs.TaskFailed(2);

            if (!LevelModel.Instance.is_paused)
            {
                LevelModel.Instance.time_finished = true;
                final_score = LevelSummary();

                bool succes = CheckRealization();
                if (succes)
                {
                    LevelModel.Instance.score = final_score;
                    points.SetPoints(LevelModel.Instance.score.ToString());
                }

                LevelModel.Instance.PauseLevel(true);

                GameEventArgs temp_event_args = new GameEventArgs();
                temp_event_args.panel_id = "end_booster";
                temp_event_args.type = AppConfig.END_BOOST_EXTRA_TIME;
                temp_event_args.resume = false;
                temp_event_args.game_succes = succes;
                _pop_ups_controller_cs.ShowPanel(temp_event_args);

                RemoveAllTutorialViews();
            }
        }
    }

    /// <summary>
    /// Ends the level, either from the end or buy-cards buttons (cse set) or from AllTasksCompleted
    /// (cse null). It pauses, hides incidental boosters, summarises and records the deck cards left
    /// as the selected id plus one. In puzzle mode a button press offers the extra-cards end
    /// booster, while the task route plays the closing animation. Blitz goes to FinPanel.
    /// </summary>
    private void GameOver(ClickSenderEvent cse = null)
    {
        Debug.Log("[Game] [GameOver]");
        _game_over = true;
        if (!LevelModel.Instance.is_paused)
        {
            LevelModel.Instance.PauseLevel(true);

            LevelModel.Instance.time_finished = false;

            if (ib_controller != null)
            {
                NGUITools.SetActive(ib_controller.gameObject, false);
            }

            LevelSummary();

            bool succes = this.CheckRealization();

            if (ferry_friend_go != null)
            {
                Destroy(ferry_friend_go);
            }

            // For example, a selected card id of 4 stores 5 cards left.
            LevelModel.Instance.cardsLeftInDeck = this._deck_cs._selected_card_id + 1;

            if (LevelModel.Instance.level.mode == "puzzle")
            {
                if (cse == null)
                {
                    NGUITools.SetActive(this.hudGame.settings_go, false);

                    this.colliderBlocker.enabled = true;
                    // The blocker covers the screen width and twice its height, so no click
                    // reaches the table during the animation.
                    this.colliderBlocker.size = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height * 2, 2);
                    StartCoroutine(FinTableAnimation());
                }
                else
                {
                    GameEventArgs temp_event_args = new GameEventArgs();
                    temp_event_args.panel_id = "end_booster";
                    temp_event_args.type = AppConfig.END_BOOST_EXTRA_CARDS;
                    temp_event_args.resume = false;
                    temp_event_args.game_succes = succes;
                    _pop_ups_controller_cs.ShowPanel(temp_event_args);

                    RemoveAllTutorialViews();
                }
            }
            else
            {
                this.colliderBlocker.enabled = true;
                this.colliderBlocker.size = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height * 2, 2);
                if (LevelModel.Instance.level.mode == "puzzle" && succes != false)
                {
                    StartCoroutine(FinTableAnimation());
                }
                else
                {
                    FinPanel(succes);
                }                
            }
        }
    }

    /// <summary>
    /// Handles a cleared table while the level is running. It reveals the end button (and buy-cards
    /// in puzzle), pauses and summarises, detaches the timer events so a later timeout cannot also
    /// end the level, then plays the closing animation on puzzle success or opens the end panel
    /// otherwise.
    /// </summary>
    private void TableFinished()
    {
        if (!LevelModel.Instance.is_paused)
        {
            ClickSender cs = this.end_level_btn_go.GetComponent<ClickSender>();
            cs.is_locked = false;
            NGUITools.SetActive(this.end_level_btn_go, true);

            if (LevelModel.Instance.level.mode == "puzzle")
            {
                cs = this.buy_cards_btn_go.GetComponent<ClickSender>();
                cs.is_locked = false;
                NGUITools.SetActive(this.buy_cards_btn_go, true);
            }

            if (ib_controller != null)
            {
                NGUITools.SetActive(ib_controller.gameObject, false);
            }
            NGUITools.SetActive(this.hudGame.settings_go, false);

            LevelModel.Instance.PauseLevel(true);
            LevelModel.Instance.time_finished = false;

            _level_time_cs.TimeFinishedEv -= TimeFinished;
            _level_time_cs.TaskTimeCompletedEv -= TaskTimeCompleted;

            LevelSummary();
            bool succes = this.CheckRealization();

            if (ferry_friend_go != null)
            {
                Destroy(ferry_friend_go);
            }

            if (LevelModel.Instance.level.mode == "puzzle" && succes != false)
            {
                StartCoroutine(FinTableAnimation());
            }
            else
            {
                FinPanel(succes);
            }
        }
    }

    /// <summary>
    /// Handles an exhausted deck. In puzzle mode, if no move and no joker remain, it summarises and
    /// offers the extra-cards end booster. Either way the end and buy-cards buttons are unlocked
    /// and brought forward (z −2). Blitz shows only the end button, at z −1.
    /// </summary>
    private void DeckFinished()
    {
        if (LevelModel.Instance.level.mode == "puzzle")
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());

            if (!movePossibility && this._deck_cs.AvailableJokers() < 1)
            {
                RemoveAllTutorialViews();
                LevelSummary();

                bool succes = CheckRealization();
                
                LevelModel.Instance.PauseLevel(true);

                GameEventArgs temp_event_args = new GameEventArgs();
                temp_event_args.panel_id = "end_booster";
                temp_event_args.type = AppConfig.END_BOOST_EXTRA_CARDS;
                temp_event_args.resume = false;
                temp_event_args.game_succes = succes;
                _pop_ups_controller_cs.ShowPanel(temp_event_args);
            }
            RemoveAllTutorialViews();
            ClickSender cs = this.end_level_btn_go.GetComponent<ClickSender>();
            cs.is_locked = false;
            NGUITools.SetActive(this.end_level_btn_go, true);
            Vector3 temp_pos = this.end_level_btn_go.transform.localPosition;
            temp_pos.z = -2;
            this.end_level_btn_go.transform.localPosition = temp_pos;

            cs = this.buy_cards_btn_go.GetComponent<ClickSender>();
            cs.is_locked = false;
            NGUITools.SetActive(this.buy_cards_btn_go, true);
            temp_pos = this.buy_cards_btn_go.transform.localPosition;
            temp_pos.z = -2;
            this.buy_cards_btn_go.transform.localPosition = temp_pos;

            NGUITools.SetActive(this._deck_cs.deck_counter_go, false);
        }
        else
        {
            RemoveAllTutorialViews();
            ClickSender cs = this.end_level_btn_go.GetComponent<ClickSender>();
            cs.is_locked = false;
            NGUITools.SetActive(this.end_level_btn_go, true);
            Vector3 temp_pos = this.end_level_btn_go.transform.localPosition;
            temp_pos.z = -1;
            this.end_level_btn_go.transform.localPosition = temp_pos;

            NGUITools.SetActive(this._deck_cs.deck_counter_go, false);
        }
    }

    /// <summary>
    /// Stores the time left and the result. A win sends a save-progress command and waits for its
    /// response before FinPanelCore shows the completion panel. A loss plays the fail sound after
    /// one second and opens the game-over panel at once.
    /// </summary>
    private void FinPanel(bool succes)
    {
        Debug.Log("[FinPanel] succes = " + succes);
        LevelModel.Instance.totalLevelTimeLeft = _level_time_cs.totalTimeLeft;

        if (succes)
        {
            LevelModel.Instance.won = true;

            SaveUserProgressCommand save_command = new SaveUserProgressCommand();
            save_command.levelSuccess = succes;

            // The remote manager is configured lazily with AMF headers and the gateway URL.
            // UndoMove shares the same set-up, so whichever runs first configures it.
            if (this._remote_manager == null)
            {
                this._remote_manager = this.gameObject.GetComponent<RemoteManager>();
                this._remote_manager.AddHeader("Content-Type", "application/x-amf");
                this._remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
                this._remote_manager.url = AppConfig.Instance.GATEWAY_URL;
            }
            save_command.OnResponse += FinPanelCore;
            save_command.Execute(this._remote_manager);
        }
        else
        {
            LevelModel.Instance.won = false;

            StartCoroutine(PlaySoundWithDelay(1f, "levelfail"));

            _pop_ups_controller_cs.ShowPanel("game_over");

            RemoveAllTutorialViews();
        }
    }

    /// <summary>
    /// Plays a named clip after a delay. The Unity object truth test skips playback when the audio
    /// source is missing or destroyed.
    /// </summary>
    private System.Collections.IEnumerator PlaySoundWithDelay(float delay, string soundName)
    {
        yield return new WaitForSeconds(delay);
        if (_pop_ups_controller_cs.Audio_Source)
        {
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName(soundName));
        }
    }

    /// <summary>
    /// Runs when the progress save responds: plays the completion sound after 0.7 seconds and shows
    /// the completion panel.
    /// </summary>
    private void FinPanelCore(GameEventArgs gae)
    {
        StartCoroutine(PlaySoundWithDelay(0.7f, "levelcomple"));
        _pop_ups_controller_cs.ShowPanel("completed");

        RemoveAllTutorialViews();
    }

    /// <summary>
    /// Pauses the timer, writes the goal flag, remaining counts, joker use and best streak to
    /// LevelModel, and returns the score with end bonuses without storing it. For example, in
    /// puzzle with score 1000, 3 table cards, 4 deck cards, 1 joker and a best streak of 5, it
    /// returns 1000 + 7·POINTS_UNIT + JOKER_BONUS + 5·LONGEST_STREAK_CARD_BONUS.
    /// </summary>
    private int LevelSummary()
    {
        _level_time_cs.Pause();

        if (LevelModel.Instance.active_goal_cards > 0)
        {
            LevelModel.Instance.goal_cards_collected = false;
        }
        else
        {
            LevelModel.Instance.goal_cards_collected = true;
        }

        // The deck count is stored plus one, the same adjustment GameOver makes to the selected
        // card id.
        LevelModel.Instance.deck_remaining_cards = _deck_cs.NumberOfRemainingCards() + 1;
        LevelModel.Instance.table_remaining_cards = _table_with_cards_cs.RemainingCards();
        LevelModel.Instance.joker_used = _deck_cs.joker_used;
        LevelModel.Instance.max_streak = _series_counter_cs.max_streak;

        int final_score = LevelModel.Instance.score;

        // Blitz earns the perfect-game bonus only for an empty table. Puzzle earns per-card,
        // per-joker and streak bonuses.
        if (LevelModel.Instance.level.mode == "blitz" && _table_with_cards_cs.RemainingCards() == 0)
        {
            final_score = final_score + AppConfig.Instance.PERFECT_GAME_BONUS;
        }
        else if (LevelModel.Instance.level.mode == "puzzle")
        {
            final_score = final_score + (_table_with_cards_cs.RemainingCards() * AppConfig.Instance.POINTS_UNIT);
            final_score = final_score + (_deck_cs.NumberOfRemainingCards() * AppConfig.Instance.POINTS_UNIT);
            final_score = final_score + (_deck_cs.AvailableJokers() * AppConfig.Instance.JOKER_BONUS);
            final_score = final_score + (_series_counter_cs.max_streak * AppConfig.Instance.LONGEST_STREAK_CARD_BONUS);
        }

        return final_score;
    }

    /// <summary>
    /// Same bonus formula as LevelSummary but with no side effects. FinTableAnimation uses it after
    /// its animation to set the final score.
    /// </summary>
    private int ReturnScore()
    {
        int final_score = LevelModel.Instance.score;
        if (LevelModel.Instance.level.mode == "blitz" && _table_with_cards_cs.RemainingCards() == 0)
        {
            final_score = final_score + AppConfig.Instance.PERFECT_GAME_BONUS;
        }
        else if (LevelModel.Instance.level.mode == "puzzle")
        {
            final_score = final_score + (_table_with_cards_cs.RemainingCards() * AppConfig.Instance.POINTS_UNIT);
            final_score = final_score + (_deck_cs.NumberOfRemainingCards() * AppConfig.Instance.POINTS_UNIT);
            final_score = final_score + (_deck_cs.AvailableJokers() * AppConfig.Instance.JOKER_BONUS);
            final_score = final_score + (_series_counter_cs.max_streak * AppConfig.Instance.LONGEST_STREAK_CARD_BONUS);
        }

        return final_score;
    }

    /// <summary>
    /// Decides whether the level is won and fills tasks_results and lost_reason_id. Puzzle fails on
    /// remaining goal cards or a score below one star, then checks each task. Star ratings are then
    /// set from the score for both modes, and a score below one star always fails.
    /// </summary>
    private bool CheckRealization()
    {
        bool succes = true;
        LevelModel.Instance.tasks_results = new Dictionary<int, bool>();
        LevelModel.Instance.tasks_results.Add(0, true);
        LevelModel.Instance.lost_reason_id = -1;

        if (LevelModel.Instance.level.mode == "puzzle")
        {
            if (LevelModel.Instance.active_goal_cards > 0)
            {
                succes = false;
                LevelModel.Instance.lost_reason_id = 6;
                LevelModel.Instance.tasks_results[0] = false;
            }
            else if (LevelModel.Instance.score < LevelModel.Instance.level.stars[0])
            {
                succes = false;
            }

            // While the level is still winning, lost_reason_id is set to each task id before it is
            // checked, so after the loop it names the first failing task. If goal cards or the
            // score had already failed, the value stays as it was. Results are added with the task
            // id as the key, so each id may appear only once in level.tasks, because Add throws on
            // a duplicate key.
            for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
            {
                if (succes)
                {
                    LevelModel.Instance.lost_reason_id = LevelModel.Instance.level.tasks[i];
                }

                if (LevelModel.Instance.level.tasks[i] == 1)
                {
                    // Task 1 needs at least its value in remaining deck cards; a value of 5 with 4
                    // left fails.
                    if (LevelModel.Instance.level.tasks_values[i] > LevelModel.Instance.deck_remaining_cards)
                    {
                        succes = false;
                        LevelModel.Instance.tasks_results.Add(1, false);
                    }
                    else
                    {
                        LevelModel.Instance.tasks_results.Add(1, true);
                    }
                }
                else if (LevelModel.Instance.level.tasks[i] == 2)
                {
                    if (LevelModel.Instance.time_finished)
                    {
                        succes = false;
                        LevelModel.Instance.tasks_results.Add(2, false);
                    }
                    else
                    {
                        LevelModel.Instance.tasks_results.Add(2, true);
                    }
                }
                else if (LevelModel.Instance.level.tasks[i] == 3)
                {
                    // Task 3 allows at most its value in remaining table cards.
                    if (LevelModel.Instance.level.tasks_values[i] < LevelModel.Instance.table_remaining_cards)
                    {
                        succes = false;
                        LevelModel.Instance.tasks_results.Add(3, false);
                    }
                    else
                    {
                        LevelModel.Instance.tasks_results.Add(3, true);
                    }
                }
                else if (LevelModel.Instance.level.tasks[i] == 4)
                {
                    // Task 4 needs a best streak of at least its value.
                    if (LevelModel.Instance.level.tasks_values[i] > LevelModel.Instance.max_streak)
                    {
                        succes = false;
                        LevelModel.Instance.tasks_results.Add(4, false);
                    }
                    else
                    {
                        LevelModel.Instance.tasks_results.Add(4, true);
                    }
                }
                else if (LevelModel.Instance.level.tasks[i] == 5)
                {
                    if (LevelModel.Instance.joker_used)
                    {
                        succes = false;
                        LevelModel.Instance.tasks_results.Add(5, false);
                    }
                    else
                    {
                        LevelModel.Instance.tasks_results.Add(5, true);
                    }
                }
            }
            // Collected wild cards are queued for saving on success. On failure their item
            // quantities are set to 0.
            if (succes)
            {
                SaveCollectedWildCards();
            }
            else
            {
                RemoveCollectedWildCards();
            }
        }
        else if (LevelModel.Instance.level.mode == "blitz")
        {
            succes = true;
        }

        _deck_cs.TurnHighlight(false);

        // Stars come from the thresholds. For example, with thresholds {1000, 2000, 3000} a score
        // of 2500 gives 2 stars, and 900 fails. That failure takes lost reason 8 only if no
        // earlier reason was set.
        if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[2])
        {
            LevelModel.Instance.stars = 3;
        }
        else if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[1])
        {
            LevelModel.Instance.stars = 2;
        }
        else if (LevelModel.Instance.score >= LevelModel.Instance.level.stars[0])
        {
            LevelModel.Instance.stars = 1;
        }
        else
        {
            succes = false;
            if (LevelModel.Instance.lost_reason_id < 0)
            {
                LevelModel.Instance.lost_reason_id = 8;
            }
        }
        return succes;
    }

    /// <summary>
    /// Converts each collected face to its wild-card item name for LevelModel to save. IntForFace
    /// is 1-based here: a face giving 3 maps to WILD_CARDS[2].
    /// </summary>
    private void SaveCollectedWildCards()
    {
        LevelModel.Instance.wc_to_save = new List<string>();
        for (int i = 0; i < _collected_wild_cards.Count; i++)
        {
            string temp_face = _collected_wild_cards[i];
            int wild_index = cardOperations.IntForFace(temp_face) - 1;
            ItemVO io = AppModel.Instance.items_library[AppConfig.WILD_CARDS[wild_index]];
            LevelModel.Instance.wc_to_save.Add(io.name);
        }
    }

    /// <summary>
    /// Sets the owned quantity of every wild card collected in this level back to 0, using the same
    /// face-to-item mapping.
    /// </summary>
    public void RemoveCollectedWildCards()
    {
        for (int i = 0; i < _collected_wild_cards.Count; i++)
        {
            string temp_face = _collected_wild_cards[i];
            int wild_index = cardOperations.IntForFace(temp_face) - 1;
            ItemVO io = AppModel.Instance.items_library[AppConfig.WILD_CARDS[wild_index]];
            io.quantity = 0;
        }
    }

    /// <summary>
    /// Puzzle-only counterpart that marks each collected wild card as owned once.
    /// </summary>
    private void RecoverCollectedWildCards()
    {
        if (LevelModel.Instance.level.mode == "puzzle")
        {
            for (int i = 0; i < _collected_wild_cards.Count; i++)
            {
                string temp_face = _collected_wild_cards[i];
                int wild_index = cardOperations.IntForFace(temp_face) - 1;
                ItemVO io = AppModel.Instance.items_library[AppConfig.WILD_CARDS[wild_index]];
                io.quantity = 1;
            }
        }
    }
    
    /// <summary>
    /// Adds match points, boosted by the current streak, and refreshes the display. Above
    /// STREAK_MULTIPLIER_BORDER the bonus is ten times the base. For streaks from 2 up to that
    /// border it scales by POINTS_COEFFICIENT + (streak − 2)·POINTS_STEP, and below 2 it equals the
    /// base. For example, with a base of 10, multiplier 1 and streak 1, the bonus is 10 and the
    /// score grows by 20.
    /// </summary>
    private void AddPoints(AddPointsEventArgs e)
    {
        double pointsWithBonus = 0;
        if (e.points_type == "table")
        {
            if(_series_counter_cs.streak > AppConfig.Instance.STREAK_MULTIPLIER_BORDER)
            {
                pointsWithBonus = e.points_to_add * _points_multiplier * 10;
            }
            else if (_series_counter_cs.streak > 1)
            {
                pointsWithBonus = e.points_to_add * _points_multiplier *(AppConfig.Instance.POINTS_COEFFICIENT + (this._series_counter_cs.streak - 2) * AppConfig.Instance.POINTS_STEP);
            }
            else
            {
                pointsWithBonus = e.points_to_add * _points_multiplier;
            }

            if(e.selected_card != null)
            {
                _table_with_cards_cs.PointsAnim(e.selected_card, pointsWithBonus);
            }
        }
        // The bonus is truncated to an int and the base is added on top, so the bonus never
        // replaces the base.
        int temp_final_points = (int)pointsWithBonus;
        temp_final_points = temp_final_points + (int)e.points_to_add;
        LevelModel.Instance.score = LevelModel.Instance.score + temp_final_points;
        LevelModel.Instance.scoreLastAdded = temp_final_points-20;
        points.SetPoints(LevelModel.Instance.score.ToString());
    }

    /// <summary>
    /// Long-press on the undo button shows a tooltip for the undo item, after clearing any open
    /// ones. The price comes from the item and the text from TextUtil.
    /// </summary>
    private void UndoMoveHold(ClickSenderEvent cse)
    {
        RemoveAllTooltips();

        string label = string.Empty;
        string icon = "cash";
        string price = string.Empty;
        string description = string.Empty;
        float lockLevel = 0;
        float anchorY = 60f;

        ItemVO io = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];

        label = io.name;
        description = io.description;
        price = io.price.ToString();

        label = TextUtil.Instance.GetText("booster_undo_move");
        description = TextUtil.Instance.GetText("info_undo_move");

        GameObject tooltip_prefab = this.tooltip_pf;

        // Screens shorter than 768 pixels use the phone tooltip prefab.
        if (UnityEngine.Screen.height < 768)
        {
            tooltip_prefab = this.tooltip_phones_pf;
        }

        // The tooltip is parented to the clicked button's parent and anchored to the button.
        GameObject tooltip_go = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, tooltip_prefab);
        TooltipManager tooltip = tooltip_go.GetComponent<TooltipManager>();

        tooltip.Init(cse.clicked_game_object.transform, label, icon, price, description, lockLevel, anchorY);

        openedTooltips.Add(tooltip_go);
    }
    private void RemoveAllTooltips()
    {
        if (openedTooltips != null && openedTooltips.Count > 0)
        {
            for (int i = 0; i < openedTooltips.Count; i++)
            {
                Destroy(openedTooltips[i]);
            }
        }

        openedTooltips = new List<GameObject>();
    }

    /// <summary>
    /// Undoes the last move. A free undo is spent if any remain. Otherwise the undo runs only if
    /// the player's cash covers the item price: a purchase request is sent and the player is marked
    /// a buyer. If cash falls short, the buy mode and cash panel are shown. Highlights and
    /// tutorials are then refreshed.
    /// </summary>
    private void UndoMove(ClickSenderEvent cse)
    {
        RemoveAllTutorialViews();

        if (_undo_moves > 0)
        {
            UndoCore();
        }
        else
        {
            ItemVO io = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
            if (PlayerModel.Instance.player.cash >= io.price)
            {
                UndoCore();

                if (this._remote_manager == null)
                {
                    this._remote_manager = this.gameObject.GetComponent<RemoteManager>();
                    this._remote_manager.AddHeader("Content-Type", "application/x-amf");
                    this._remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
                    this._remote_manager.url = AppConfig.Instance.GATEWAY_URL;
                }

                // The purchase sends the item name mapped to quantity 1 in an associative array,
                // followed by a true flag.
                Amf3Array parameters = new Amf3Array();
                Amf3Array cash_array = new Amf3Array();

                // UndoCore has already run. Cash is deducted locally only in OnSuccess, when the
                // server answers.
                io.quantity = 1;

                cash_array.AssociativeArray.Add(io.name, io.quantity);
                parameters.DenseArray.Add(cash_array);
                parameters.DenseArray.Add(true);

                AMFRequest amfReq = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, parameters);
                amfReq.successHandler += OnSuccess;
                amfReq.failHandler += OnFail;
                _remote_manager.Call(amfReq);
                AppModel.Instance.SendStats_post_helper("undo", LevelModel.Instance.current_level);

                LevelModel.Instance.isBuyer = true;
            }
            else
            {
                _undo_btn.BuyMode(true);
                _pop_ups_controller_cs.ShowAdditionalPanel("cash");
            }
        }

        if (this._highlight_matched)
        {
            string open_face = this._deck_cs.OpenCardsValues()[0];
            this._table_with_cards_cs.HighlightMatchingCards(open_face);
        }
        if (this._highlight_deck)
        {
            bool movePossibility = this._table_with_cards_cs.CheckMovePossibility(this._deck_cs.OpenCardsValues());
            this._deck_cs.TurnHighlight(!movePossibility);
        }

        Tut_2_6();

    }

    /// <summary>
    /// Server confirmed the undo purchase: the price is deducted from the local player and
    /// listeners are notified.
    /// </summary>
    void OnSuccess(object data)
    {
        ItemVO io = AppModel.Instance.items_library[AppConfig.UNDO_MOVE];
        PlayerModel.Instance.player.cash -= io.price;
        PlayerModel.Instance.Updated();
    }

    /// <summary>
    /// The purchase request failed, so the connection-problem panel is shown.
    /// </summary>
    void OnFail(object data)
    {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    /// <summary>
    /// Pops the last move and reverses it. It requires non-empty _moves_history and
    /// _streak_history, which the undo button's lock ensures by locking whenever the history
    /// empties. Table and wild moves also need their card on top of _cards_killed.
    /// </summary>
    private void UndoCore()
    {
        if (_pop_ups_controller_cs.Audio_Source != null)
        {
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("undo"));
        }
        _undo_moves--;

        // The streak before the move is restored from its history, and the row count follows it.
        // LevelModel stores the restored streak negated.
        this._series_counter_cs.UpdateStreak(_streak_history[_streak_history.Count - 1], true);
        this._streak_history.RemoveAt(_streak_history.Count - 1);
        this._cards_in_a_row = this._series_counter_cs.streak;

        LevelModel.Instance.streak = -this._series_counter_cs.streak;

        string last_move = _moves_history[_moves_history.Count - 1];

        _moves_history.RemoveAt(_moves_history.Count - 1);

        // A plain deck draw only needs the deck to step back.
        if (last_move == "deck")
        {
            _deck_cs.UndoMove();
        }
        else if (last_move == "deck wood")
        {
            // A draw that added wood also cures one piece, if any remain.
            _deck_cs.UndoMove();
            if (LevelModel.Instance.actual_wood_pieces > 0)
            {
                _table_with_cards_cs.CureWood();
                LevelModel.Instance.actual_wood_pieces--;
            }
        }
        else if (last_move == "table double")
        {
            // A cobweb match advanced the deck, so the deck steps back and the card gets its
            // cobweb again.
            _deck_cs.UndoMove();
            _cards_killed[_cards_killed.Count - 1].TurnCobweb(true);
            _cards_killed.RemoveAt(_cards_killed.Count - 1);
            _table_with_cards_cs.Active_cobweb_cards_quantity += 1;
        }
        else if (last_move == "table killed" || last_move == "table wood")
        {

            // A normal match: the deck takes the card back, the card is revived and reactivated,
            // its goal count is restored and its children are covered again. A "table wood" move
            // also puts back the wood piece it cured, within the level's limit.
            _deck_cs.UndoMove();
            Card temp_card = _cards_killed[_cards_killed.Count - 1];
            temp_card.killed = false;
            if (temp_card.Goal())
            {
                LevelModel.Instance.active_goal_cards++;
            }
            NGUITools.SetActive(temp_card.gameObject, true);

            for (int i = 0; i < temp_card.childs_ids.Count; i++)
            {
                _table_with_cards_cs.AddCoveringCard(temp_card.childs_ids[i]);
            }

            _cards_killed.RemoveAt(_cards_killed.Count - 1);

            if (last_move == "table wood" && !LevelModel.Instance.wood_cured && LevelModel.Instance.actual_wood_pieces < LevelModel.Instance.level.quantity_of_wood_pieces)
            {
                LevelModel.Instance.actual_wood_pieces++;

                _table_with_cards_cs.AddWood();
            }
        }
        else if (last_move == "wild_card")
        {
            // Wild moves pushed no deck history, so only the card is restored, at its stored table
            // coordinates. Its face leaves the collected list, its item quantity returns to 0, and
            // the cubby re-lays out.
            Card temp_card = _cards_killed[_cards_killed.Count - 1];
            temp_card.killed = false;
            temp_card.transform.localPosition = new Vector3(temp_card.iks, temp_card.igrek, 0);
            NGUITools.SetActive(temp_card.gameObject, true);

            for (int i = 0; i < temp_card.childs_ids.Count; i++)
            {
                _table_with_cards_cs.AddCoveringCard(temp_card.childs_ids[i]);
            }

            _cards_killed.RemoveAt(_cards_killed.Count - 1);
            _collected_wild_cards.Remove(temp_card.getFace());
            AppModel.Instance.items_library[AppConfig.WILD_CARDS[cardOperations.IntForFace(temp_card.getFace()) - 1]].quantity = 0;
            hudGame.wild_cards_cubby.UpdatePositions();
        }

        _table_with_cards_cs.CheckGameOver();

        // An empty history greys out the undo button. No free undos left switches it to buy mode.
        if (this._moves_history.Count < 1)
        {
            this._undo_btn.GrayMe(true, true);
        }
        if (this._undo_moves < 1)
        {
            this._undo_btn.BuyMode(true);
        }
    }

    /// <summary>
    /// Closing animation for a won puzzle. Remaining table cards vanish two frames apart, then deck
    /// cards count down one every 0.15 seconds, then jokers are removed one every 0.5 seconds. Each
    /// step adds its bonus to a displayed running total, and the real score is then set from
    /// ReturnScore before FinPanel(true).
    /// </summary>
    private System.Collections.IEnumerator FinTableAnimation()
    {
        Debug.Log("[Game] [FinTableAnimation]");
        _deck_cs.TurnHighlight(false);
        RemoveAllTutorialViews();

        int currentScore = LevelModel.Instance.score;
        _deck_cs.TurnHighlight(false);
        NGUITools.SetActive(this.undo_btn_go, false);

        if (_table_with_cards_cs._tcc_cs.RemainingCards() > 0)
        {
            for (int i = 0; i < _table_with_cards_cs._tcc_cs._cards.Length; i++)
            {
                if (!_table_with_cards_cs._tcc_cs._cards[i].killed)
                {
                    _table_with_cards_cs._tcc_cs._cards[i].CardDisap(false, 0, false);
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    currentScore = currentScore + AppConfig.Instance.POINTS_UNIT;
                    points.SetPoints(currentScore.ToString());
                }
            }
        }
        RemoveAllTutorialViews();
        _deck_cs.TurnHighlight(false);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // The deck counts down from the selected card id to 0, with a deal sound on even indices.
        // For example, id 4 animates 5 cards and plays 3 sounds over 0.75 seconds.
        if (_deck_cs._selected_card_id > -1)
        {
            for (int i = _deck_cs._selected_card_id; i >= 0; i--)
            {
                _deck_cs._cards[i].CardDisap(true, 0, false);
                _deck_cs._deck_counter_txt.text = string.Empty + (i + 1);
                if (i % 2 == 0)
                {
                    PlayDealSound();
                }
                yield return new WaitForSeconds(0.15f);
                currentScore = currentScore + AppConfig.Instance.POINTS_UNIT;
                points.SetPoints(currentScore.ToString());
            }

            NGUITools.SetActive(this._deck_cs.deck_counter_go, false);
            yield return new WaitForSeconds(0.25f);
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Jokers are removed one by one. The pause is skipped after the last, so the panel follows
        // without delay.
        if (_deck_cs._joker_container_cs.available_jokers > 0)
        {
            while (_deck_cs._joker_container_cs.available_jokers > 0)
            {
                _deck_cs.JokerFinAnimation();
                _deck_cs._joker_container_cs.RemoveJoker();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                currentScore = currentScore + AppConfig.Instance.JOKER_BONUS;
                points.SetPoints(currentScore.ToString());
                if (_deck_cs._joker_container_cs.available_jokers > 0)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        // The animated total is only a display. The stored score comes from ReturnScore.
        LevelModel.Instance.score = ReturnScore();
        points.SetPoints(LevelModel.Instance.score.ToString());

        FinPanel(true);
    }

    private void PlayDealSound()
    {
        if (_pop_ups_controller_cs.Audio_Source != null)
        {
            _pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("deal-cards-one"));
        }
    }

    /// <summary>
    /// Detaches the handlers subscribed in StartIE. The mode test mirrors the one used when
    /// CardSelected was subscribed, and removing a handler that was never added, such as the
    /// wild-card one in blitz, is a no-op for C# events.
    /// </summary>
    private void OnDisable()
    {
        _series_counter_cs.StreakCompleted -= StreakTaskCompleted;

        _deck_cs.NextCardEv -= NextCard;
        _deck_cs.OpenCardReplaced -= OpenCardReplaced;
        _deck_cs.DeckFinished -= DeckFinished;
        _deck_cs.WildCardCollected -= Handle_deck_csWildCardCollected;

        _task_info_cs.TasksCompletedEv -= AllTasksCompleted;

        // A null level falls through to the blitz handler removal.
        if (LevelModel.Instance.level != null && LevelModel.Instance.level.mode == "puzzle")
        {
            _table_with_cards_cs.CardSelected -= CheckMatch;
        }
        else
        {
            _table_with_cards_cs.CardSelected -= CheckMatchBlitz;
        }

        ClickSender cs = this.undo_btn_go.GetComponent<ClickSender>();
        cs.MouseClick -= UndoMove;

        if (LevelModel.Instance.level != null && LevelModel.Instance.level.tasks != null)
        {
            for (int i = 0; i < LevelModel.Instance.level.tasks.Count; i++)
            {
                if (LevelModel.Instance.level.tasks[i] == 2)
                {
                }
            }
        }

        cs = this.end_level_btn_go.GetComponent<ClickSender>();
        cs.MouseClick -= GameOver;

        cs = this.buy_cards_btn_go.GetComponent<ClickSender>();
        cs.MouseClick -= GameOver;

        AppModel.Instance.DataUpdate -= AppModelUpdated;
        LevelModel.Instance.DataUpdate -= LevelModelUpdated;
    }
}
