/*
 * Lazily created singleton holding the state of the level in play (score, streak, win and loss
 * flags, remaining cards, task results) that tells subscribers about changes through the
 * DataUpdate event. Callers change the public fields directly, then call Updated or PauseLevel to
 * notify listeners.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelModel : MonoBehaviour {
public delegate void GameUpdate(GameEventArgs gea);
/// <summary>
/// Private backing delegate, so only this class can raise the event, while outside code can only
/// add or remove handlers.
/// </summary>
private GameUpdate _DataUpdate;
public event GameUpdate DataUpdate {
	add { _DataUpdate += value; }
	remove { _DataUpdate -= value; }}

	public LevelVO level;
	public List<ItemVO> prelevel_boosters = new List<ItemVO>();
	public int active_goal_cards = 0;
	public int current_level;
	public bool is_paused = false;
	
	public bool time_finished = false;
	public bool is_new_highscore = false;
	public bool is_treasure_won = false;
	
	public int gold_won = 0;
	public bool won = false;
	
	public bool has_advanced_level = false;
	public bool has_friend_helped = false;
	
	public float totalLevelTimeLeft = 0f;
	
	public int scoreLastAdded = 0;
	public int streak = 0;
	
	public int lost_reason_id = 0;
	public int score = 0;
	
	public int deck_remaining_cards;
	public int table_remaining_cards;
	public bool goal_cards_collected = false;
	public bool joker_used = false;
	public int max_streak;
	public bool isBuyer = false;
	
	public int cardsLeftInDeck;
	public int iceCures;
	
	public List<string> wc_to_save = new List<string>();
	public int actual_wood_pieces = 0;
	public bool wood_cured = false;
	public int stars = 0;
	
	public Dictionary<int, bool> tasks_results = new Dictionary<int, bool>();
	
	static private LevelModel _instance;
	static public LevelModel Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("LevelModel");
				// Keeps the level state alive across scene loads.
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<LevelModel>();
			}
			return _instance;
		}
	}
	
	public void PauseLevel(bool pause_game) {
		is_paused = pause_game;
		GameEventArgs gea = new GameEventArgs();
		gea.action = "game_paused";
		// The null check avoids an exception when no handler is subscribed.
		if (_DataUpdate != null) _DataUpdate(gea);
	}
	
	/// <summary>
	/// gea defaults to null, so handlers must accept null arguments.
	/// </summary>
	public void Updated(GameEventArgs gea=null) {
		if(_DataUpdate != null) _DataUpdate(gea);
	}
}
