/// <summary>
/// Holds a points category, an amount to add and the related card, with no logic of its own.
/// </summary>
public class AddPointsEventArgs
{
  public string points_type;
  public float points_to_add;
  public Card selected_card;
}
