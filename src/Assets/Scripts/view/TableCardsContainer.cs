/*
 * Lays out card objects from the dealt values and answers queries about them. AddCards builds a
 * preset layout from per-card properties, applying goal, cure, special-mode and wild-card settings
 * and then telling each covered card how many cards lie on it. AddCardsBlitz instead deals the
 * values into randomly sized lines, records each line's index range, sizes the time line and marks
 * two key cards. Both fill _cards, which the query methods, CheckGameOver and CheckTimeLine walk.
 * min_depth is read at layout time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TableCardsContainer : MonoBehaviour
{
  public int                  min_depth;
  public int                  max_depth;
  public List<int>            wax_cards;
  public List<int>            infected_cards;
  public List<int>            sand_cards;
  public List<int>            ice_cards;
  public List<int>            cobweb_cards;
  public List<int>            wood_cards;
  public TaskInfo             task_info;
  public TimeLine             time_line;

  GameObject                  _card_cont_pf;
  GameObject                  _card_go;
  int                         _cards_quantity;
  [HideInInspector]
  public Card[]                _cards;
  /// <summary>
  /// Remembers whether the task of type 3 is marked done, so CheckGameOver calls TaskCompleted(3)
  /// only when that state turns on.
  /// </summary>
  bool                        _task_completed;
  /// <summary>
  /// Indices of cards left with their dealt value; the wild-card booster picks from these.
  /// </summary>
  List<int>                   _not_wild_cards;
  /// <summary>
  /// Wild card values still available; SetWildCardValue removes each value it hands out, so a value
  /// is used at most once per AddCards.
  /// </summary>
  List<string>                _wild_cards;
  [HideInInspector]
  public Card                  activated_card;
  [HideInInspector]
  public List<Card>            key_cards;

  List<int>                   _vertical_explosives_lines;
  List<int>                   _cards_in_line;
  /// <summary>
  /// One entry per line: x is the _cards index of the line's first card and y that of its last.
  /// Only AddCardsBlitz fills it.
  /// </summary>
  List<Vector2>               _lines_borders;
  float                       _top_y_card;
  const float TOP_Y = 320f;
  float _card_x_shift = 110f;
  float _left_margin = 25f;

  public Card[] AddCardsBlitz()
  {
    // Replaces _cards with an array of the length counted by the last AddCards; its entries are
    // null until assigned.
    _cards = new Card[_cards_quantity];
    
    return _cards;
  }

  /// <summary>
  /// Splits cards_values into level.lines lines of random, roughly equal length, dealing values in
  /// array order so each line is a contiguous run of _cards. Within a line every card but the first
  /// lies on the one before it, and only the last is face up and activated.
  /// </summary>
  public Card[] AddCardsBlitz(string[] cards_values, GameObject card_cont_pf)
  {
    _card_cont_pf = card_cont_pf;
    _vertical_explosives_lines = new List<int>();
    _cards_in_line = new List<int>();
    _lines_borders = new List<Vector2>();
    _cards = new Card[cards_values.Length];

    _top_y_card = AppConfig.Instance.TABLE_HEIGHT;

    // определяем первое вертикальное линия в которую воткнуть взрывчатку
    // определяем сколько рядов карт выложить на стол
    // определяем сколько карт в каждом ряду ограничивая максимум
    int c, lb;
    Vector2 line_border;
    List<int> lines_quantities;
    int r, max_cards_in_line;
    int lk;
    int card_index = 0;
    int prev_card_index = -1;
    int depth_step = 0;
    Card card = null;
    Vector3 card_position;
    // Every card starts here, half a scaled screen height plus 100 scaled units below the
    // container's origin.
    Vector3 start_position = new Vector3(0, -Screen.height * 0.5f * AppConfig.Instance.pixelSize - 100f * AppConfig.Instance.dialogsMulty, 0);
    float top_y = Screen.height * 0.38f * AppConfig.Instance.pixelSize;
    float lines_factor = AppConfig.Instance.BLITZ_LINES_FACTOR;
    float total_number_of_cards = cards_values.Length;
    float number_of_lines = LevelModel.Instance.level.lines;
    float cards_in_line = total_number_of_cards / number_of_lines;
    // Caps the spread so the longest possible line is MAX_CARDS_PER_ROW: 40 cards in 4 lines
    // average 10, a factor of 0.5 would allow 15, so a cap of 12 turns the factor into (12 - 10) /
    // 10 = 0.2.
    if (Mathf.Round(cards_in_line + cards_in_line * lines_factor) > AppConfig.Instance.MAX_CARDS_PER_ROW)
    {
      lines_factor = (AppConfig.Instance.MAX_CARDS_PER_ROW - cards_in_line) / cards_in_line;
    }

    lines_quantities = new List<int>();
    max_cards_in_line = 0;
    for (c = 0; c < LevelModel.Instance.level.lines-1; c++)
    {
      _vertical_explosives_lines.Add(c);
      //Random cards count in line
      r = Mathf.RoundToInt(cards_in_line + UnityEngine.Random.Range(0f, lines_factor * cards_in_line));
      lines_quantities.Add(r);
      if (r > max_cards_in_line)
      {
        max_cards_in_line = r;
      }
      card_index += r;
      lines_factor = -1f * lines_factor;
    }
    _vertical_explosives_lines.Add(LevelModel.Instance.level.lines - 1);
    // The last line takes the rest so the counts sum to the total: 40 - 32 = 8.
    r = cards_values.Length - card_index;
    lines_quantities.Add(r);
    if (r > max_cards_in_line)
    {
      max_cards_in_line = r;
    }
    time_line.BuildMe(max_cards_in_line, top_y);

    float row_distance = AppConfig.Instance.ROW_DISTANCE * AppConfig.Instance.dialogsMulty;

    // добавляем карты в сцену, одновременно вычисляя первую upper карту
    c = 0;
    card_index = 0;
    for (; c < LevelModel.Instance.level.lines - 1; c++)
    {
      // вытаскиваем случайное кол-во карт на линии из списка доступных
      r = Mathf.FloorToInt(UnityEngine.Random.Range(0, lines_quantities.Count));
      _cards_in_line.Add(lines_quantities[r]);
      lines_quantities.RemoveAt(r);

      r = _cards_in_line[c];
      line_border = new Vector2(card_index, card_index);
      for (lb = 0; lb < r; lb++)
      {
        _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
        _card_go.transform.localPosition = start_position;
        card = _card_go.GetComponent<Card>();
        card.killed = false;
        // iks is centred on lines / 2: with 4 lines, margin 25, shift 110 and multiplier 1, column
        // 0 gets -195 and column 2 gets 25.
        card.iks = _left_margin * AppConfig.Instance.dialogsMulty + _card_x_shift * (c - LevelModel.Instance.level.lines * 0.5f) * AppConfig.Instance.dialogsMulty;
        // igrek is top_y minus r - lb rows, so a line's first card gets the smallest igrek and its
        // last card top_y minus one row.
        card.igrek = top_y - row_distance * ((r - lb) * AppConfig.Instance.dialogsMulty);
        card.rot = 0;
        card.AddCardFace(cards_values[card_index]);

        // top card check
        if (lb == r - 1)
        {
          card.ShowFace(true, true);
          card.Activate();
          activated_card = card;
        }
        else
        {
          card.ShowFace(false, true);
          card.Deactivate();
        }

        // childs_ids names the card this one lies on, the previous card of the same line; a line's
        // first card lies on nothing.
        if (lb > 0)
        {
          List<int> child_list = new List<int>();
          child_list.Add(prev_card_index);
          card.childs_ids = child_list;
        }
        else
        {
          card.childs_ids = new List<int>();
        }

        // define upper card
        card_position = _card_go.transform.localPosition;
        if (card_position.y < _top_y_card)
        {
          _top_y_card = card_position.y;
        }

        // depth_step is still 0 for the very first card, so it gets min_depth; afterwards it holds
        // the previous card's delta_depth, giving card i a depth of i * delta_depth + min_depth.
        card.SetDepth(card_index * depth_step + min_depth);
        depth_step = card.delta_depth;

        _cards[card_index] = card;
        prev_card_index = card_index;
        card_index++;
      }
      line_border.y = card_index - 1;
      _lines_borders.Add(line_border);
    }

    _cards_in_line.Add(lines_quantities[0]);
    lines_quantities.RemoveAt(0);
    r = _cards_in_line[_cards_in_line.Count - 1];
    line_border = new Vector2(card_index, card_index);
    for (c = 0; c < r; c++)
    {
      _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
      _card_go.transform.localPosition = start_position;
      card = _card_go.GetComponent<Card>();
      card.AddCardFace(cards_values[card_index]);
      card.killed = false;
      card.iks = _left_margin * AppConfig.Instance.dialogsMulty + _card_x_shift * (LevelModel.Instance.level.lines * 0.5f - 1) * AppConfig.Instance.dialogsMulty;
      card.igrek = top_y - row_distance * (r - c) * AppConfig.Instance.dialogsMulty;
      card.rot = 0;

      if (c == r - 1)
      {
        card.ShowFace(true, false);
        card.Activate();
        activated_card = card;
      }
      else
      {
        card.ShowFace(false, true);
        card.Deactivate();
      }

      if (c > 0)
      {
        List<int> child_list = new List<int>();
        child_list.Add(prev_card_index);
        card.childs_ids = child_list;
      }
      else
      {
        card.childs_ids = new List<int>();
      }

      // define upper card
      card_position = _card_go.transform.localPosition;
      if (card_position.y < _top_y_card)
      {
        _top_y_card = card_position.y;
      }

      card.SetDepth(card_index * depth_step + min_depth);

      _cards[card_index] = card;
      prev_card_index = card_index;
      card_index++;
    }
    line_border.y = card_index - 1;
    _lines_borders.Add(line_border);

    max_depth = card.max_depth;

    //-----------------------
    // RANDOM KEY CARDS
    //-----------------------
    key_cards = new List<Card>();
    lines_quantities = new List<int>();
    // Line numbers are drawn without replacement, so the two key cards come from different lines.
    for(lb = 0; lb < LevelModel.Instance.level.lines; lb++)
    {
      lines_quantities.Add(lb);
    }

    card_index = 0;
    c = Mathf.FloorToInt(UnityEngine.Random.Range(0, lines_quantities.Count));
    lk = c;
    c = lines_quantities[c];
    lines_quantities.RemoveAt(lk);

    for (lk = 0; lk < c; lk++)
    {
      card_index += _cards_in_line[lk];
    }

    card_index += (_cards_in_line[c] - LevelModel.Instance.level.key_card_1);

    _cards[card_index].KeyMode(true);
    key_cards.Add(_cards[card_index]);

    card_index = 0;
    c = Mathf.FloorToInt(UnityEngine.Random.Range(0, lines_quantities.Count));
    lk = c;
    c = lines_quantities[c];
    lines_quantities.RemoveAt(lk);

    for (lk = 0; lk < c; lk++)
    {
      card_index += _cards_in_line[lk];
    }

    card_index += (_cards_in_line[c] - LevelModel.Instance.level.key_card_2);

    _cards[card_index].KeyMode(true);
    key_cards.Add(_cards[card_index]);
    
    //-----------------------
    return _cards;
  }

  public Card GetBlitzCardForTutorial()
  {
    // Returns the twentieth card from the end, so the table needs at least 20 cards.
    return _cards[_cards.Length - 20];
  }

  /// <summary>
  /// Card i takes cards_values[i] together with the layout, face, activation, cover list and flags
  /// of cards[i], so cards_values must be at least as long as cards.
  /// </summary>
  public Card[] AddCards(List<CardProperties> cards, string[] cards_values, GameObject card_cont_pf, bool wild_cards_on)
  {
    NGUITools.SetActive(time_line.gameObject, false);

    _task_completed = false;
    _card_cont_pf = card_cont_pf;
    wax_cards = new List<int>();
    infected_cards = new List<int>();
    sand_cards = new List<int>();
    ice_cards = new List<int>();
    cobweb_cards = new List<int>();
    wood_cards = new List<int>();

    _not_wild_cards = new List<int>();
    _wild_cards = new List<string>();

    LevelModel.Instance.active_goal_cards = 0;

    _cards_quantity = cards.Count;
    _cards = new Card[_cards_quantity];

    // Runs after _wild_cards is created just above, since it appends to it.
    FreeWildCards();

    float _x = 0;
    float _y = -AppConfig.Instance.screenHeight * AppConfig.Instance.pixelSize * 0.6f; // вне видимости вниз
    Card card = null;  
    for (int c1 = 0; c1 < _cards_quantity; c1++)
    {
      // Stays true only for a card with no goal, cure, special mode or applied wild value; those
      // cards become booster candidates.
      bool put_value = true;
      CardProperties card_props = cards[c1];

      //---------------------------------------
      // CARD 
      _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
      _card_go.transform.localPosition = new Vector3(_x, _y, 0);
      _card_go.transform.localRotation = Quaternion.Euler(0, 0, -card_props.rot);
      card = _card_go.GetComponent<Card>();
      card.killed = false;
      card.iks = 20*AppConfig.Instance.dialogsMulty + Mathf.Round(card_props.iks * AppConfig.Instance.fb_to_mobile_pixel_factor);
      card.igrek = -20 * AppConfig.Instance.dialogsMulty + Mathf.Round(card_props.igrek * AppConfig.Instance.fb_to_mobile_pixel_factor * 0.93f);
      if (LevelModel.Instance.level.number == 324)
        card.iks *= 1.05f;
      card.rot = -card_props.rot;
      card.depth = card_props.depth;
      card.AddCardFace(cards_values[c1]);
      card.ShowFace(card_props.face_up, true);
      card.childs_ids = card_props.childs_ids;
      if (card_props.activated)
      {
        card.Activate();
      }
      else
      {
        card.Deactivate();
      }
      //---------------------------------------
      
      if (card_props.goal)
      {
        LevelModel.Instance.active_goal_cards++;
        card.turnGoal(true);
        put_value = false;
      }
      if (card_props.wax_cure)
      {
        card.TurnWaxCure(true);
        put_value = false;
      }
      if (card_props.wax_mode)
      {
        card.TurnWax(true);
        wax_cards.Add(c1);
        put_value = false;
      }
      
      
      if (card_props.infected_cure)
      {
        card.TurnInfectedCure(true);
        put_value = false;
      }
      if (card_props.infected_mode)
      {
        card.TurnInfected(true);
        infected_cards.Add(c1);
        put_value = false;
      }
      if (card_props.sand_cure)
      {
        card.TurnSandCure(true);
        put_value = false;
      }
      if (card_props.sand_mode)
      {
        card.TurnSand(true);
        sand_cards.Add(c1);
        put_value = false;
      }
      if (card_props.ice_cure)
      {
        card.TurnIceCure(true);
        put_value = false;
      }
      if (card_props.ice_mode)
      {
        card.TurnIce(true);
        ice_cards.Add(c1);
        put_value = false;
      }
      if (card_props.wood_mode)
      {
        card.TurnWood(LevelModel.Instance.level.quantity_of_wood_pieces, true);
        wood_cards.Add(c1);
        put_value = false;
      }
      if (card_props.cobweb_mode)
      {
        card.TurnCobweb(true);
        cobweb_cards.Add(c1);
        put_value = false;
      }
      if (card_props.wild_card)
      {
        if (wild_cards_on)
        {
          SetWildCardValue(card);
          put_value = false;
        }
      }
      if (put_value)
      {
        _not_wild_cards.Add(c1);
      }

      // Depth follows the index, 5 units per card above min_depth, so later cards draw over
      // earlier ones.
      card.SetDepth(c1 * 5 + min_depth);
      card.id = c1;

      _cards[c1] = card;

      if (!_card_go.activeInHierarchy)
        NGUITools.SetActive(_card_go, true);
    }

    max_depth = card.max_depth;
    LevelModel.Instance.actual_wood_pieces = 0;
    // The wood counter gets the level's piece count only when some card is wood, and 0 otherwise.
    if (wood_cards.Count > 0)
    {
      LevelModel.Instance.actual_wood_pieces = LevelModel.Instance.level.quantity_of_wood_pieces;
    }

    // Each wild-card booster taken before the level turns a random candidate wild; nothing happens
    // when there are no candidates or no free wild values.
    for (int c1 = 0; c1 < LevelModel.Instance.prelevel_boosters.Count; c1++)
    {
      ItemVO item = LevelModel.Instance.prelevel_boosters[c1];
      if (item.name == AppConfig.BOOST_WILD_CARD)
      {
        if (_not_wild_cards.Count > 0)
        {
          int rand_c = Mathf.FloorToInt(UnityEngine.Random.Range(0, _not_wild_cards.Count));
          rand_c = _not_wild_cards[rand_c];
          SetWildCardValue(_cards[rand_c]);
        }
      }
    }

    //---------------------------------------
    for (int c1 = 0; c1 < _cards_quantity; c1++)
    {
      card = _cards[c1];
      for (int c2 = 0; c2 < card.childs_ids.Count; c2++)
      {
        Card c = _cards[card.childs_ids[c2]];
        c.AddCoveringCard();
      }
    }
    //---------------------------------------

    return _cards;
  }

  /// <summary>
  /// Collects, in WILD_CARDS order, the value of each wild card whose item quantity in the library
  /// is below 1.
  /// </summary>
  private void FreeWildCards()
  {
    for (int c1 = 0; c1 < AppConfig.WILD_CARDS.Count; c1++)
    {
      ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[c1]];
      if (item.quantity < 1)
      {
        _wild_cards.Add(AppConfig.Instance.CardValue(c1));
      }
    }
  }

  /// <summary>
  /// With an empty pool the card keeps its dealt value.
  /// </summary>
  private void SetWildCardValue(Card c)
  {
    if (_wild_cards.Count > 0)
    {
      int rand_c = Mathf.FloorToInt(UnityEngine.Random.Range(0, _wild_cards.Count));
      c.ApplyFace(_wild_cards[rand_c]);
      c.WildMode(true);
      _wild_cards.RemoveAt(rand_c);
    }
  }

  //-------------------------------
  // chech game over
  //-------------------------------
  public bool CheckGameOver()
  {
    // True only when every card is killed, and also for an empty array.
    bool ret = true;
    Card card;
    for (int c = 0; c < _cards.Length; c++)
    {
      card = _cards[c];
      if (!card.killed)
      {
        ret = false;
      }
    }

    //---------------------------------------------------------
    // check puzzle status in puzzle mode
    if (LevelModel.Instance.level.mode == "puzzle")
    {
      // Task 0 shows the number of goal cards still active and counts as done once that reaches 0.
      task_info.UpdateDescription(0, "" + LevelModel.Instance.active_goal_cards);
      if (LevelModel.Instance.active_goal_cards < 1)
      {
        task_info.TaskCompleted(0);
      }
      else
      {
        task_info.ResetTask(0);
      }

      // Only the first task of type 3 is checked: it is done while the remaining card count is at
      // most its value, and reset once more cards remain.
      for (int c = 0; c < LevelModel.Instance.level.tasks.Count; c++)
      {
        if (LevelModel.Instance.level.tasks[c] == 3)
        {
          if (LevelModel.Instance.level.tasks_values[c] >= RemainingCards())
          {
            if (!_task_completed)
            {
              _task_completed = true;
              task_info.TaskCompleted(3);
            }
          }
          else
          {
            _task_completed = false;
            task_info.ResetTask(3);
          }
          break;
        }
      }
    }
    //---------------------------------------------------------

    return ret;
  }

  public int RemainingCards()
  {
    int ret = 0;
    Card card;
    for (int c = 0; c < _cards.Length; c++)
    {
      card = _cards[c];
      if (!card.killed)
      {
        ret++;
      }
    }

    return ret;
  }

  public List<Card> VisibleCards()
  {
    List<Card> ret = new List<Card>();
    Card card;
    for (int c = 0; c < _cards.Length; c++)
    {
      card = _cards[c];
      if (card.face_visible && !card.killed)
      {
        ret.Add(card);
      }
    }
    return ret;
  }

  public List<Card> HiddenCards()
  {
    List<Card> ret = new List<Card>();
    Card card;
    for (int c = 0; c < _cards.Length; c++)
    {
      card = _cards[c];
      if (!card.face_visible && !card.killed)
      {
        ret.Add(card);
      }
    }
    return ret;
  }

  public List<Card> ActivatedCards()
  {
    List<Card> ret = new List<Card>();
    Card card;
    for (int c = 0; c < _cards.Length; c++)
    {
      card = _cards[c];
      if (card.face_visible && !card.killed && card.activated)
      {
        ret.Add(card);
      }
    }

    return ret;
  }

  /// <summary>
  /// Returns every card, killed or not, of one line that still has a live card. line_id indexes
  /// only such lines, so after a line clears the lines after it shift down by one; -1 picks one at
  /// random. Needs AddCardsBlitz to have run, and throws when no line has a live card.
  /// </summary>
  public List<Card> GetCardsLine(int line_id = -1)
  {
    int c, cl;
    List<Card> ret = new List<Card>();
    List<Vector2> real_lines = new List<Vector2>();

    //--------------------
    // проверяем, является ли каждая линия действительной на данный момент // не убита ли с нее все карты
    for (c = 0; c < _lines_borders.Count; c++)
    {
      Vector2 v = _lines_borders[c];
      for (cl = Mathf.FloorToInt(v.x); cl <= Mathf.FloorToInt(v.y); cl++)
      {
        if (!_cards[cl].killed)
        {
          real_lines.Add(v);
          break;
        }
      }
    }
    //--------------------

    int line_index = line_id;
    if (line_id == -1)
    {
      line_index = Mathf.FloorToInt(UnityEngine.Random.Range(0, real_lines.Count));
    }
    Vector2 line_border = real_lines[line_index];
    for (c = Mathf.FloorToInt(line_border.x); c < Mathf.FloorToInt(line_border.y + 1F); c++)
    {
      ret.Add(_cards[c]);
    }

    return ret;
  }

  /// <summary>
  /// Returns true and moves the time line only when no live activated card reaches above it.
  /// </summary>
  public bool CheckTimeLine()
  {
    int i;
    Card card;
    bool ret = true;
    for (i = 0; i < _cards.Length; i++)
    {
      card = _cards[i];
      if (!card.killed && card.activated)
      {
        // Compares y plus half the scaled card height with the time line's y: a card at -100 with
        // height 140 and multiplier 1 reaches -30, above a line at -50, so the check fails.
        if (card.transform.localPosition.y + AppConfig.Instance.card_height * AppConfig.Instance.dialogsMulty * 0.5f > time_line.transform.localPosition.y)
        {
          ret = false;
        }
      }
    }

    if (ret == true)
    {
      time_line.MoveMe();
    }

    return ret;
  }

  public Card[] Cards()
  {
    return _cards;
  }

  public Card GetCard(int card_id)
  {
    return _cards[card_id];
  }

  public int CardsQuantity()
  {
    return _cards.Length;
  }

  /// <summary>
  /// Sets the base depth read by the next layout call; cards already placed keep theirs.
  /// </summary>
  public void SetDepth(int my_depth)
  {
    min_depth = my_depth;
  }
}
