using UnityEngine;

// An Open Graph post waiting for the publish permission.
public class FBPostRequest
{
	public string Url;
	public WWWForm Data;

	public FBPostRequest(string url, WWWForm form)
	{
		Url = url;
		Data = form;
	}
}
