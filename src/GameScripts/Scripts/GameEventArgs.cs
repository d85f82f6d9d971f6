/*
 * Holds the fields for game events, with no constructor or logic; any field left unset keeps its
 * default, so lists and strings stay null.
 */
using System.Collections.Generic;

public class GameEventArgs
{
  public Card selected_card;
  public bool game_succes;
  public string panel_id;
  public string type;
  public bool resume;
  public string scene;
  public string action;
  public string action_value;
  public bool positive;
  public List<Card> list_card;
  public int int_data;
}
