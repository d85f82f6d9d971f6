/*
 * A lazily created singleton, kept across scene loads, that holds the current locale's texts in
 * lang keyed by text id; callers read them through GetText.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextUtil : MonoBehaviour
{
	public string current_language = "en";
	public string default_language = "en";
	public Dictionary<string, string> lang = new Dictionary<string, string>();

	private static TextUtil _instance;
	public static TextUtil Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("TextUtil");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TextUtil>();
			}
			return _instance;
		}
	}

	// The text of the current locale; a missing key gives the key itself. Arguments fill {0}, {1}...
	public string GetText(string key, params string[] args)
	{
		string text;
		if (!lang.TryGetValue(key, out text))
		{
			return key;
		}
		for (int i = 0; i < args.Length; i++)
		{
			// Each argument replaces every copy of its placeholder: with the argument "3", "Level
			// {0}" becomes "Level 3".
			text = text.Replace("{" + i + "}", args[i]);
		}
		return text;
	}
}
