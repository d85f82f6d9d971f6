/*
 * Holds one area's fields, copied by fillData from an Amf3Object by key; each cast throws if a
 * value has another type, or is null for value fields.
 */
using System.Collections.Generic;
using Amf;

public class AreaVO : BaseData
{
	public int number;
	public string name;
	public string description;
	public int coin_prize;
	public int cash_prize;
	public int the_value;
	public bool owned;
	
	/// <summary>
	/// fillData never fills this list, so it stays empty until other code adds levels.
	/// </summary>
	public List<LevelVO> levels_library = new List<LevelVO>();
	
	protected override void fillData(Amf3Object data) {
		number = (int)data["number"];
		name = (string)data["name"];
		description = (string)data["description"];
		coin_prize = (int)data["coinPrize"];
		cash_prize = (int)data["cashPrize"];
		the_value = (int)data["value"];
		owned = (bool)data["owned"];
	}
}
