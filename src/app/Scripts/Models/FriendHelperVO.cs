/// <summary>
/// Holds three integers and has no parsing or behaviour.
/// </summary>
public class FriendHelperVO
{
	public int card_threshold;
	public int chance;
	public int cards_add;
}
