/*
 * Package record with an id, server id, title, text, and whole-number prices per currency.
 */
using UnityEngine;

public class PackageVO
{
	public int id;
	public int server_id;
	public string title;
	public int currency;
	public string description;
	public int usd;
	public int gbp;	
	public int cad;
	public int aud;
	public int eur;
}
