/*
 * Gift record whose fillData reads only label, quantity and timestamp; every other field is left
 * for other code to set.
 */
using System;
using Amf;
using UnityEngine;

public class GiftVO : BaseData
{
	public string request_id;
	public UserVO sender;
	public string name;
	public string label;
	public string label_long;
	public int quantity;
	public bool accepted;
	public double timestamp;
	public double localTimeCounterFinish;
	
	public double max_quantity;
	public double cooldown;
	public bool countdown;
	
	protected override void fillData (Amf3Object data)
	{
		label = (string)data["label"];
		// Stored in lower case, so any code comparing labels must compare in lower case.
		label = label.ToLower();
		
		// A null quantity becomes 0 instead of failing the int unboxing cast.
		if(data["quantity"] != null) {
			quantity = (int)data["quantity"];
		} else {
			quantity = 0;
		}
		timestamp = Convert.ToDouble(data["timestamp"]);
	}
}
