/*
 * Keeps a game-wide clock, advanced by frame time, and turns two deadlines (life refill and
 * unlimited lives) into display text and a locale key. While run_timer is set, Update advances
 * current_time, recomputes the text in UpdateTimers, then raises Tick for listeners. When a
 * deadline passes, it is set to -1 and the map panel's Intro asks the server for lives.
 */
using UnityEngine;
using System;

public class ChronoModel : MonoBehaviour
{
	public delegate void SendTick();
	public event SendTick Tick;

	[HideInInspector]
	public int life_time_left = 0;
	
	public double current_time = 0;
	public double life_refill_time = 0;
	public double unlimited_lifes_time = 0;
	
	public string lives_time;
	public string locale_name;
	
	public bool run_timer = false;

	public System.Timers.Timer main_timer;

	private static ChronoModel _instance;
	public static ChronoModel Instance
	{
		get
		{
			// Created on first access and kept across scene loads; once OnDisable destroys it,
			// Unity's null check makes the next access build a new one.
			if (_instance == null)
			{
				GameObject go = new GameObject("ChronoModel");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<ChronoModel>();
			}
			return _instance;
		}
	}

	void Awake() {
		lives_time = "-";
		locale_name = string.Empty;
	}
	
	void Update() {
		if (run_timer) {
			current_time += Time.deltaTime;
			
			UpdateTimers();
			if (Tick != null) { Tick(); }
		}
	}

	public void InitTimer() {
		if (main_timer == null) {
			run_timer = true;
			if (Tick != null) { Tick(); }
		}
	}

	private void OnTickHandler(object sender, System.Timers.ElapsedEventArgs eea) {
	}
	#region METHODS
	
	void UpdateTimers()
	{
		//for timers task
		int sec_left = 0;
		// Reset every frame, so with no countdown running the text falls back to a dash and no
		// locale key.
		lives_time = "-";
		locale_name = string.Empty;
		
		if (life_refill_time > current_time) {
			sec_left = Convert.ToInt32 (life_refill_time - current_time);
			life_time_left = sec_left;
			// Example: 65 seconds left gives 1 minute and 5 seconds, padded to 1:05.
			int minutes = sec_left / 60;
			int seconds = sec_left - minutes * 60;

			string sec_str = seconds.ToString ();
			if (sec_str.Length == 1) {
				sec_str = "0" + sec_str;
			}

			lives_time = minutes.ToString () + ":" 
						+ sec_str;
		} else if (life_refill_time > 0) {
			// Setting -1 makes the server refresh happen once, since later frames fail both tests.
			life_refill_time = -1;
			GameObject mapPanel = GameObject.Find ("Map panel");
			if (mapPanel != null) {
				Intro introComponent = mapPanel.GetComponent <Intro> ();
				introComponent.UpdateLivesFromServer ();
			}
		}
		
		// Checked after the refill countdown, so active unlimited lives overwrite its text.
		if (unlimited_lifes_time > current_time) {
			sec_left = Convert.ToInt32 (unlimited_lifes_time - current_time);
			if (sec_left > 86400) {
				locale_name = "text_daysLeft";
				lives_time = Formatter.TimeToDate(sec_left, "dd");
			} else if (sec_left >= 3600) {
		        locale_name = "text_timeLeft";
				lives_time = Formatter.TimeToDate(sec_left, "hh:mm:ss");
			} else {
				locale_name = "text_timeLeft";
				lives_time = Formatter.TimeToDate(sec_left, "mm:ss");
			}
		} else if (unlimited_lifes_time > 0) {
			unlimited_lifes_time = -1;
			GameObject mapPanel = GameObject.Find("Map panel");
			if (mapPanel != null) {
				Intro introComponent = mapPanel.GetComponent<Intro>();
				introComponent.UpdateLivesFromServer();
			}
		}
	}
	#endregion

	public void SetUnlimitedLivesTime(int time){
		if(time > 0) {
			// Stored as a deadline on current_time; clearing the refill keeps both countdowns from
			// showing.
			unlimited_lifes_time = current_time + time;
			life_refill_time = -1;
		} else {
			unlimited_lifes_time = -1;
		}
	}
	void OnDisable()
	{
		if (Tick != null) Tick = null;
		Destroy(gameObject);
	}
}
