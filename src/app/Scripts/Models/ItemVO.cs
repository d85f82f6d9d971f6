/*
 * Item data cast from AMF keys; only quantity is optional.
 */
using Amf;

public class ItemVO : BaseData {
	
	public int id;
	public string name;
	public string description;
	public int price;
	public int level;
	public int quantity;
	
	protected override void fillData(Amf3Object data) {
		id = (int)data["id"];
		name = (string)data["name"];
		description = (string)data["description"];
		price = (int)data["price"];
		level = (int)data["level"];
		// If quantity is null the field keeps its earlier value, 0 on a new object.
		if(data["quantity"] != null) {
			quantity = (int)data["quantity"];
		}
	}
}
