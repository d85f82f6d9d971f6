// Stand-in for UCSS's HTTP helper (outside library): real GETs through UnityEngine.WWW in a coroutine on a hidden object,
// so they follow the engine's frame rules. It sits in namespace UCSS because AppModel.cs calls `UCSS.HTTP` while importing
// `Ucss`: C# looks up the global namespace `UCSS` (that RegisterUser.cs imports) before any using directive, so a class
// Ucss.UCSS with a nested HTTP would never be reached.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UCSS
{
	public delegate void stringSuccessDelegate(string text, string transactionId);
	public delegate void errorDelegate(string error, string transactionId);

	public class HTTP : MonoBehaviour
	{
		static HTTP _runner;
		static int _count;
		static List<string> _transactions = new List<string>();

		// Starts a GET; the answer goes to callback (or the error to onError) with the returned transaction id.
		public static string GetString(string url, stringSuccessDelegate callback, errorDelegate onError)
		{
			if (_runner == null)
			{
				GameObject go = new GameObject("UCSS");
				DontDestroyOnLoad(go);
				_runner = go.AddComponent<HTTP>();
			}
			_count++;
			string id = "ucss-" + _count;
			_transactions.Add(id);
			_runner.StartCoroutine(_runner.Get(id, url, callback, onError));
			return id;
		}

		public static void RemoveTransaction(string transactionId)
		{
			_transactions.Remove(transactionId);
		}

		IEnumerator Get(string id, string url, stringSuccessDelegate callback, errorDelegate onError)
		{
			WWW www = new WWW(url);
			yield return www;
			if (!_transactions.Contains(id))
				yield break;
			if (!string.IsNullOrEmpty(www.error))
				onError(www.error, id);
			else
				callback(www.text, id);
		}
	}
}
