// What a card shows, moved between cards by TableWithCards.ShuffleVisibleCards (Card.GetMainProperties / SetMainProperties).
public class MainCardProperties
{
	public string face;
	public int color;
	public bool wild;
}
