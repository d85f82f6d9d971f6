/*
 * A lazily created singleton, kept across scene loads; Start launches the load once, right after
 * the first Instance access creates it. onLoadGamesList is raised only when a game was added. An
 * empty address, a failed request, an empty body or an answer without a string game_name leaves
 * the list empty and raises nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Keeps the cross-promotion games: on creation it asks the cross-promotion address (AppConfig.livesXpromoUrl + platform)
// and lists the game of the answer {game_name, text}; OpenGame opens the game's store page.
public class PromotionController : MonoBehaviour {

	public delegate void LoadGamesList();
	public event LoadGamesList onLoadGamesList;

	public bool IsShown = false;

	private List<GamePromotionData> _gamesList = new List<GamePromotionData>();

	private static PromotionController _instance;
	public static PromotionController Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PromotionController");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PromotionController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Returns the live list itself, not a copy.
	/// </summary>
	public IList<GamePromotionData> GamesList {
		get { return _gamesList; }
	}

	void Start() {
		StartCoroutine(LoadGames());
	}

	IEnumerator LoadGames() {
		if (string.IsNullOrEmpty(AppConfig.livesXpromoUrl)) {
			yield break;
		}

		// The platform name is appended to the configured address exactly as it is.
		WWW www = new WWW(AppConfig.livesXpromoUrl + "android");
		yield return www;

		if (www.error != null || string.IsNullOrEmpty(www.text)) {
			Debug.LogWarning("[PromotionController] no games: " + www.error);
			yield break;
		}

		JSONObject data = new JSONObject(www.text);
		// Only a single JSON object is read; text is optional and stays empty when it is absent or
		// not a string.
		if (data.type == JSONObject.Type.OBJECT && data.HasField("game_name") && data["game_name"].type == JSONObject.Type.STRING) {
			string text = string.Empty;
			if (data.HasField("text") && data["text"].type == JSONObject.Type.STRING) {
				text = data["text"].str;
			}
			_gamesList.Add(new GamePromotionData(data["game_name"].str, text));
		}

		if (_gamesList.Count > 0 && onLoadGamesList != null) {
			onLoadGamesList();
		}
	}

	public void OpenGame(GamePromotionData data) {
		if (data == null) {
			return;
		}
		// The game's id serves as the package id of its Android market page.
		Application.OpenURL("market://details?id=" + data.Id);
	}
}
