/*
 * Runs a random timed event on one table card. CalculateOccurrence rolls whether the next event
 * will be positive, negative or absent, and which of two kinds it is. IncreaseCounter counts
 * moves, and after the level's i_b_moves it marks a random eligible card and shows the matching
 * icon there with a countdown ring. Update drains the timer unless paused, and BonusFinished fires
 * a negative event when it runs out. ExecuteBonus fires a positive event. Both of them end in
 * Init, which hides the icons, frees the card and rolls the next event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IncidentalBoosterController : MonoBehaviour
{
  public delegate void SendGameEvent(GameEventArgs gea);

  public GameObject table_cards_container_go;
  public PopUpsControllerGame pop_ups_controller_cs;
  public GameObject ib_negative_hide_go;
  public GameObject ib_negative_remove_go;
  public GameObject ib_positive_add_go;
  public GameObject ib_positive_show_go;
  /// <summary>
  /// Seconds left for the active event. Init starts it at the level's i_b_time, and the ring's fill
  /// comes from it.
  /// </summary>
  private float _timer;
  /// <summary>
  /// Either 1 or 2: 1 selects the add/remove icons and the extra-cards/take-away events, 2 selects
  /// show/hide and the goblin events.
  /// </summary>
  private int _type_of_booster;
  /// <summary>
  /// 0 means no event this round, 1 a positive event and 2 a negative one.
  /// </summary>
  private int _occurrence;
  private bool _ib_activated;
  private int _counter;
  private Card _i_b_card;
  private IBIcon _active_ib_icon;
  private UISprite _ring_sprite;
  private bool _pause;
  public UIPanel ib_negative_hide_p;
  public UIPanel ib_negative_remove_p;
  public UIPanel ib_positive_add_p;
  public UIPanel ib_positive_show_p;

  public event SendGameEvent IBAction;

  /// <summary>
  /// Init runs here and again in Start. A repeat is harmless because the panel lookup is skipped
  /// once the panels are set.
  /// </summary>
  private void Awake()
  {
    this._pause = false;
    this.Init();
  }

  private void Start()
  {
    this.Init();
  }

  private void Update()
  {
    if (!this._ib_activated || this._pause)
      return;
    this._timer -= Time.deltaTime;
    // With i_b_time 10 and 4 seconds left, the ring is 0.4 full.
    this._ring_sprite.fillAmount = this._timer / LevelModel.Instance.level.i_b_time;
    if (this._timer >= 0.0)
      return;
    this.BonusFinished();
  }

  public void Init()
  {
    // Only the hide panel is tested. When it is unset, all four panels are fetched from their
    // objects.
    if (this.ib_negative_hide_p == null)
    {
      this.ib_negative_hide_p = this.ib_negative_hide_go.GetComponent<UIPanel>();
      this.ib_negative_remove_p = this.ib_negative_remove_go.GetComponent<UIPanel>();
      this.ib_positive_add_p = this.ib_positive_add_go.GetComponent<UIPanel>();
      this.ib_positive_show_p = this.ib_positive_show_go.GetComponent<UIPanel>();
    }
    this.ib_negative_hide_p.enabled = false;
    this.ib_negative_remove_p.enabled = false;
    this.ib_positive_add_p.enabled = false;
    this.ib_positive_show_p.enabled = false;
    this._timer = LevelModel.Instance.level.i_b_time;
    this._ib_activated = false;
    this._counter = 0;
    this._active_ib_icon = null;
    this._ring_sprite = null;
    // Clears the flag on the previously chosen card so it stops acting as the event card.
    if (this._i_b_card != null)
    {
      this._i_b_card._ib_mode = false;
      this._i_b_card = null;
    }
    this.CalculateOccurrence();
  }

  public Card IncreaseCounter()
  {
    // The counter is frozen while an event is showing. Because it was reset to 0 on activation, a
    // second event cannot start until this one ends.
    if (!this._ib_activated)
      ++this._counter;
    if (this._counter == LevelModel.Instance.level.i_b_moves)
    {
      // No event rolled this round: reroll, and wait another i_b_moves moves.
      if (this._occurrence != 0)
      {
        List<Card> activatedCards = this.table_cards_container_go.GetComponent<TableCardsContainer>().ActivatedCards();
        List<Card> candidates = new List<Card>();
        for (int index = 0; index < activatedCards.Count; ++index)
        {
          // Cobweb and wild cards can never carry the event.
          if (!activatedCards[index].Cobweb() && !activatedCards[index].Wild())
            candidates.Add(activatedCards[index]);
        }
        if (candidates.Count > 0)
        {
          // The integer Range excludes its upper bound, so the index runs from 0 to Count-1.
          int index = Mathf.FloorToInt(UnityEngine.Random.Range(0, candidates.Count));
          this._i_b_card = candidates[index];
          this._i_b_card._ib_mode = true;
          if (this._occurrence == 1)
          {
            this._active_ib_icon = this._type_of_booster != 1 ? this.ib_positive_show_go.GetComponent<IBIcon>() : this.ib_positive_add_go.GetComponent<IBIcon>();
            if (this.pop_ups_controller_cs.Audio_Source != null)
              this.pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_appear_posotive_01"));
          }
          else
          {
            this._active_ib_icon = this._type_of_booster != 1 ? this.ib_negative_hide_go.GetComponent<IBIcon>() : this.ib_negative_remove_go.GetComponent<IBIcon>();
            if (this.pop_ups_controller_cs.Audio_Source != null)
              this.pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("event_appear_negative_01"));
          }
          UIPanel iconPanel = this._active_ib_icon.gameObject.GetComponent<UIPanel>();
          iconPanel.enabled = true;
          Vector3 localPosition = this._i_b_card.transform.localPosition;
          // Copies the card's local x and y and puts the icon at z -1.
          localPosition.z = -1f;
          this._active_ib_icon.transform.localPosition = localPosition;
          this._ring_sprite = this._active_ib_icon.ring;
          this._ib_activated = true;
        }
        else
          this.CalculateOccurrence();
      }
      else
        this.CalculateOccurrence();
      // Reset whether or not an event started, so the next attempt needs another full run of
      // moves.
      this._counter = 0;
    }
    // Returns the event card, or null when no event is active.
    return this._i_b_card;
  }

  private void CalculateOccurrence()
  {
    // Each roll falls in [0, i_b_percent[i]). The first roll must beat the second and the third to
    // give 1. Otherwise the second must beat the third to give 2, with ties on the first and
    // second going to the second. With rolls 40,10,15 the result is 1, with 10,25,5 it is 2, and
    // with 10,25,30 it is 0.
    int firstRoll = Mathf.FloorToInt(UnityEngine.Random.Range(0, LevelModel.Instance.level.i_b_percent[0]));
    int secondRoll = Mathf.FloorToInt(UnityEngine.Random.Range(0, LevelModel.Instance.level.i_b_percent[1]));
    int thirdRoll = Mathf.FloorToInt(UnityEngine.Random.Range(0, LevelModel.Instance.level.i_b_percent[2]));
    this._occurrence = 0;
    if (firstRoll > secondRoll)
    {
      if (firstRoll > thirdRoll)
        this._occurrence = 1;
    }
    else if (secondRoll > thirdRoll)
      this._occurrence = 2;
    // Flooring a value in [1, 2.99) gives 1 or 2.
    this._type_of_booster = Mathf.FloorToInt(UnityEngine.Random.Range(1f, 2.99f));
  }

  /// <summary>
  /// Only a positive event is paid out here. In every case the event ends and the next one is
  /// rolled.
  /// </summary>
  public void ExecuteBonus()
  {
    if (this._occurrence == 1 && this.IBAction != null)
    {
      GameEventArgs gea = new GameEventArgs();
      gea.type = this._type_of_booster != 1 ? AppConfig.BOOST_GOBLIN : AppConfig.BOOST_EXTRA_CARDS;
      this.IBAction(gea);
    }
    this.Init();
  }

  /// <summary>
  /// The timer ran out: a negative event takes effect, and a positive one simply expires unclaimed.
  /// </summary>
  private void BonusFinished()
  {
    if (this._occurrence == 2 && this.IBAction != null)
    {
      GameEventArgs gea = new GameEventArgs();
      gea.type = this._type_of_booster != 1 ? AppConfig.BOOST_ANTI_GOBLIN : AppConfig.BOOST_TAKE_AWAY_CARDS;
      this.IBAction(gea);
    }
    this.Init();
  }

  public Card I_b_card
  {
    get
    {
      return this._i_b_card;
    }
  }

  /// <summary>
  /// While true, Update leaves the timer and ring untouched.
  /// </summary>
  public bool Pause
  {
    set
    {
      this._pause = value;
    }
  }
}
