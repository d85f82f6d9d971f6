/*
 * Runs downloads as coroutines on one lazily created object that DontDestroyOnLoad keeps across
 * scene loads, so a scene change does not stop a download in progress. Each Run call starts its
 * request at once, and the caller gets the result only through its callback.
 */
using UnityEngine;
using System.Collections;

public class WWWSingleton : MonoBehaviour
{
	public delegate void EventHandlerWWWTexture(Texture2D texture);

	private static WWWSingleton _instance;
	public static WWWSingleton Instance
	{
		get
		{
			// The first access creates the object; later accesses return the same component.
			if (_instance == null)
			{
				GameObject go = new GameObject("WWWSingleton");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<WWWSingleton>();
			}
			return _instance;
		}
	}

	public void RunRequestGetBytes(string url, EventHandlerWWWBytes callback)
	{
		StartCoroutine(GetBytesIE(url, callback));
	}

	public void RunRequestGetTexture(string url, EventHandlerWWWTexture callback)
	{
		StartCoroutine(GetTextureIE(url, callback));
	}

	// A failed download is logged and its callback is not called.
	private IEnumerator GetBytesIE(string url, EventHandlerWWWBytes callback)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning("[WWWSingleton] " + url + ": " + www.error);
			yield break;
		}
		callback(www.bytes);
	}

	/// <summary>
	/// Same as GetBytesIE, but the callback gets the download decoded as a Texture2D.
	/// </summary>
	private IEnumerator GetTextureIE(string url, EventHandlerWWWTexture callback)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning("[WWWSingleton] " + url + ": " + www.error);
			yield break;
		}
		callback(www.texture);
	}
}
