/*
 * Holds the details of a card step as plain fields; only add_remove starts with a value.
 */
using System.Collections.Generic;

public class NextCardEventArgs
{
  public string card_value;
  public List<string> cards_values;
  public string prev_card_value;
  public bool check_missed_move;
  public bool reset_series;
  /// <summary>
  /// Starts as "add" when the creator does not set it; no other value is checked here.
  /// </summary>
  public string add_remove = "add";
}
