/*
 * Plain data record of one click: action, ids, clicked object, panel, press state and card.
 */
using UnityEngine;

public class ClickSenderEvent
{
  public string action;
  public string id;
  public int id_int;
  public GameObject clicked_game_object;
  public string panel_id;
  public bool is_down;
  public Card card;
}
