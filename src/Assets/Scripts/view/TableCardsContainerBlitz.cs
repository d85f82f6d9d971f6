/*
 * Deals cards_values into level.lines lines of random, roughly equal length on a fixed, unscaled
 * grid, keeping each line a contiguous run of _cards and recording its first and last index.
 * AddCards must run first: it fetches the TimeLine that CheckTimeLine moves and fills _cards,
 * which every query walks. Within a line each card lies on the one before it and only the last is
 * face up and activated; two key cards are then marked in two different lines.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class representing the table of cards
/// </summary>
public class TableCardsContainerBlitz : MonoBehaviour
{
  public GameObject   time_line_go;
  public Card         activated_card;
  public int          min_depth;
  public int          max_depth;
  public List<Card>   key_cards;

  GameObject          _card_cont_pf;
  GameObject          _card_go;
  int                 _cards_quantity;
  Card[]              _cards;

  List<int>           _vertical_explosives_lines;
  List<int>           _cards_in_line;
  float               _top_y_card;
  List<Vector2>       _lines_borders;

  /// <summary>
  /// Fixed local top coordinate for the rows; nothing here is scaled by screen or dialog factors.
  /// </summary>
  const float TOP_Y = 320f; // top 320
  TimeLine _time_line;

  float _card_x_shift = 90f;
  float _left_margin = 15f;

  void Start()
  {
  }

  void Update()
  {
  
  }

  public Card[] AddCards(string[] cards_values, GameObject card_cont_pf)
  {
    // Fetched first because BuildMe below needs it and CheckTimeLine reuses it.
    _time_line = time_line_go.GetComponent<TimeLine>();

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
    List<int> lines_quantities, lines_quantities_with_variance;
    int r, r1;
    int lk;
    int card_index = 0;
    int prev_card_index = -1;
    int depth_step = 0;
    Card card = new Card();
    Vector3 card_position;
    float lines_factor = AppConfig.Instance.BLITZ_LINES_FACTOR;
    float total_number_of_cards = cards_values.Length;
    float number_of_lines = LevelModel.Instance.level.lines;
    float cards_in_line = total_number_of_cards / number_of_lines;
    // Caps the spread so the longest possible line is MAX_CARDS_PER_ROW: an average of 10 with
    // factor 0.5 would allow 15, so a cap of 12 gives (12 - 10) / 10 = 0.2.
    if (Mathf.Round(cards_in_line + cards_in_line * lines_factor) > AppConfig.Instance.MAX_CARDS_PER_ROW)
    {
      lines_factor = (AppConfig.Instance.MAX_CARDS_PER_ROW - cards_in_line)/cards_in_line;
    }

    lines_quantities_with_variance = new List<int>();
    r1 = 0;
    lk = LevelModel.Instance.level.lines;
    for (c = 0; c < LevelModel.Instance.level.lines-1; c++)
    {
      _vertical_explosives_lines.Add(c);
      //Random cards count in line
      r = Mathf.RoundToInt(cards_in_line + UnityEngine.Random.Range(0f, lines_factor * cards_in_line));
      lines_quantities_with_variance.Add(r);
      if (r > r1)
      {
        r1 = r;
      }
      card_index += r;
      lines_factor = -1f * lines_factor;
    }
    _vertical_explosives_lines.Add(lk - 1);
    // The last line takes the rest so the counts sum to the total, for example 40 - 32 = 8.
    r = cards_values.Length - card_index;
    lines_quantities_with_variance.Add(r);
    if (r > r1)
    {
      r1 = r;
    }

    _time_line.BuildMe(r1, TOP_Y);

    // добавляем карты в сцену, одновременно вычисляя первую upper карту
    card_index = 0;
    c = 0;
    for (; c < LevelModel.Instance.level.lines - 1; c++)
    {
      // вытаскиваем случайное кол-во карт на линии из списка доступных
      r = Mathf.FloorToInt(UnityEngine.Random.Range(0, lines_quantities_with_variance.Count));
      _cards_in_line.Add(lines_quantities_with_variance[r]);
      lines_quantities_with_variance.RemoveAt(r);

      r = _cards_in_line[c];
      line_border = new Vector2(card_index, card_index);
      for (lb = 0; lb < r; lb++)
      {
        _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
        // Every card starts at this fixed point before being placed.
        _card_go.transform.localPosition = new Vector3(300f, -900f, 0);
        card = _card_go.GetComponent<Card>();
        card.killed = false;

        // iks is c * 90 + 15, and igrek is r - lb rows below TOP_Y, so a line's last card gets
        // TOP_Y minus one row and its first the smallest igrek.
        card.iks = _card_x_shift * c + _left_margin;
        card.igrek = TOP_Y - AppConfig.Instance.ROW_DISTANCE * (r - lb);

        card.rot = 0;
        card.AddCardFace(cards_values[card_index]);

        // top card check
        if (lb == r - 1)
        {
          card.ShowFace(true, false);
          card.Activate();
          activated_card = card;
        }
        else
        {
          card.ShowFace(false, false);
          card.Deactivate();
        }

        // Each card after the first lists the previous card of its line as the one it lies on; the
        // first lists none.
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

        // The first card gets min_depth because depth_step is still 0; afterwards card i gets i *
        // delta_depth + min_depth from the previous card's delta_depth.
        card.SetDepth(card_index * depth_step + min_depth);
        depth_step = card.delta_depth;

        _cards[card_index] = card;
        prev_card_index = card_index;
        card_index++;
      }
      line_border.y = card_index - 1;
      _lines_borders.Add(line_border);
    }

    _cards_in_line.Add(lines_quantities_with_variance[0]);
    lines_quantities_with_variance.RemoveAt(0);
    r1 = _cards_in_line[_cards_in_line.Count - 1];
    line_border = new Vector2(card_index, card_index);
    for (c = 0; c < r1; c++)
    {
      _card_go = NGUITools.AddChild(gameObject, _card_cont_pf);
      _card_go.transform.localPosition = new Vector3(300f, -900f, 0);
      card = _card_go.GetComponent<Card>();
      card.AddCardFace(cards_values[card_index]);
      card.killed = false;
      card.iks = _card_x_shift * (LevelModel.Instance.level.lines - 1) + _left_margin;
      card.igrek = TOP_Y - AppConfig.Instance.ROW_DISTANCE * (r1 - c);
      card.rot = 0;

      if (c == r1 - 1)
      {
        card.ShowFace(true, false);
        card.Activate();
        activated_card = card;
      }
      else
      {
        card.ShowFace(false, false);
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
    // Line numbers are drawn without replacement so the two key cards land in different lines.
    lines_quantities = new List<int>();
    for (lb = 0; lb < LevelModel.Instance.level.lines; lb++)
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

  //-------------------------
  // CHECK GAME OVER
  //-------------------------
  public bool CheckGameOver()
  {
    // True only when every card is killed, and also for an empty table.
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

    return ret;
  }
  //-------------------------

  //-------------------------
  // COUNT CARDS IN TABLE
  //-------------------------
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
  //-------------------------

  //-------------------------
  // VISIBLE CARDS
  //-------------------------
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
  //-------------------------

  //-------------------------
  // GET ALL CARDS
  //-------------------------
  public Card[] Cards()
  {
    return _cards;
  }
  //-------------------------

  //-------------------------
  // GET CARD
  //-------------------------
  public Card GetCard(int card_id)
  {
    return _cards[card_id];
  }
  //-------------------------

  public List<Card> GetCardsLine(int line_id = -1)
  {
    int c, cl;
    List<Card> ret = new List<Card>();
    List<Vector2> real_lines = new List<Vector2>();

    //--------------------
    // проверяем, является ли каждая линия действительной на данный момент // не убита ли с нее все карты //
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

  public int CardsQuantity()
  {
    return _cards.Length;
  }
  //--------------------------
  // CHECK TIMELINE
  //--------------------------
  public bool CheckTimeLine()
  {
    // Returns true and advances the time line only when no live activated card's y plus half the
    // card height lies above the time line's y; the card height is not scaled here.
    int i;
    Card card;
    bool ret = true;
    for (i = 0; i < _cards.Length; i++)
    {
      card = _cards[i];
      if (!card.killed && card.activated)
      {
        if (card.transform.localPosition.y + AppConfig.Instance.card_height / 2f > time_line_go.transform.localPosition.y)
        {
          ret = false;
        }
      }
    }

    if (ret == true)
    {
      _time_line.MoveMe();
    }

    return ret;
  }
  //--------------------------
  public void SetDepth(int my_depth)
  {
    min_depth = my_depth;
  }
}
