/*
 * Level model filled in two stages. fillData copies the number, area, three star thresholds and a
 * raw JSON properties string from the AMF object, and InitLevelData must be called afterwards to
 * parse that string. Puzzle levels get booster values, tasks and a per-card layout; blitz levels
 * get line, table and timing values; any other mode sets only mode and deck size. Most numbers in
 * the JSON are strings read with int.Parse, so a non-numeric value throws.
 */
using System.Collections.Generic;
using Amf;
using System;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class LevelVO : BaseData {
	
	public int number;
	public int area;
	public int[] stars;
	public string mode;
	public int cards_deck;
	public string properties;
	
	public int lines;
	public int cards_table;
	public int key_card_1;
	public int key_card_2;
	public int timelines;
	public int time_bonus;
	public int level_time;	
	
	public int i_b_moves;
	public int i_b_time;
	public int[] i_b_percent;
	public int[] i_b_strength;
	
	public List<int> tasks;
	public List<int> tasks_values;
	public int quantity_of_wood_pieces;
	
	public List<CardProperties> cards;
	
	/// <summary>
	/// The arrays are sized here: fillData writes exactly three stars, and the puzzle branch writes
	/// three percents and two strengths.
	/// </summary>
	public LevelVO() {
		stars = new int[3];
		i_b_percent = new int[3];
		i_b_strength = new int[2];
		tasks = new List<int>();
		tasks_values = new List<int>();
		cards = new List<CardProperties>();
	}
	
	protected override void fillData(Amf3Object data) {
		number = (int)data["number"];
		area = (int)data["area"];
		Amf3Array _stars = (Amf3Array)Resolver.Resolve(data, new string[] {"stars"});
		stars[0] = (int)_stars.DenseArray[0];
		stars[1] = (int)_stars.DenseArray[1];
		stars[2] = (int)_stars.DenseArray[2];
		properties = (string)data["properties"];
	}
	
	/// <summary>
	/// Needs properties set by fillData. The lists are never cleared, so a second call appends
	/// duplicate tasks and cards.
	/// </summary>
	public void InitLevelData() {
		JSONNode properties_json = JSON.Parse(properties);
		
		mode = NodeToString(properties_json["mode"]);
		cards_deck = int.Parse((string)properties_json["cards_deck"]);
		
		if(mode == "puzzle") {
			i_b_percent[0] = int.Parse((string)properties_json["i_b_percent"][0]);
			i_b_percent[1] = int.Parse((string)properties_json["i_b_percent"][1]);
			i_b_percent[2] = int.Parse((string)properties_json["i_b_percent"][2]);
			i_b_moves = int.Parse((string)properties_json["i_b_moves"]);
			i_b_time = int.Parse((string)properties_json["i_b_time"]);
			i_b_strength[0] = int.Parse((string)properties_json["i_b_strength"][0]);
			i_b_strength[1] = int.Parse((string)properties_json["i_b_strength"][1]);
			// wood_pieces is optional and defaults to 0 when absent.
			if(properties_json["wood_pieces"] == null) {
				quantity_of_wood_pieces = 0;
			}
			else {
				quantity_of_wood_pieces = int.Parse(properties_json["wood_pieces"]);
			}
			
			JSONArray _tmp_tasks = properties_json["tasks"].AsArray;
			// tasks_values is read at the same index, so it must be at least as long as tasks.
			for(int t_id=0;t_id<_tmp_tasks.Count;t_id++) {
				tasks.Add(int.Parse(_tmp_tasks[t_id]));
				tasks_values.Add(int.Parse(properties_json["tasks_values"][t_id]));
			}
			
			//Если нет задания 0!, добавим его!
			bool is_zero_task_missing = true;
			for(int t_id=0;t_id<tasks.Count;t_id++) {
				if(tasks[t_id] == 0) {
					is_zero_task_missing = false;
				}
			}
			// Task 0 is always present, with value 0. For example, tasks [2,5] with values [10,3]
			// become [0,2,5] and [0,10,3].
			if(is_zero_task_missing) {
				tasks.Insert(0, 0);
				tasks_values.Insert(0, 0);
			}
			
			JSONArray _cards = properties_json["cards"].AsArray;
			for(int c = 0;c < _cards.Count;c++)
			{
				CardProperties _card = new CardProperties();
				_card.goal = false;
				// Each card is a positional array: 1 x, 2 y, 3 rotation, 4 face up, 5 activated, 6
				// child ids, 7 depth, 8 blocking mode.
				_card.depth = int.Parse(_cards[c][7]);
				_card.activated = bool.Parse(_cards[c][5]);
				_card.face_up = bool.Parse(_cards[c][4]);
				// Divides x by 1.1 and floors it, then adds 2 plus half the card width, subtracts
				// 400 and scales by dialogsMulty. With x = 0 and card_width 80, that is 2 + 40 -
				// 400 = -358 before scaling.
				_card.iks = Mathf.Floor(int.Parse(_cards[c][1])/1.1f) + 2 + (AppConfig.Instance.card_width/2f) - 400;
				_card.iks *= AppConfig.Instance.dialogsMulty;
				// y is flipped. With y = 100 and card_height 120, that gives -100 + 80 - 60 + 200
				// = 120 before scaling.
				_card.igrek = -1 * int.Parse(_cards[c][2])  + 80 - (AppConfig.Instance.card_height/2f) + 200;
				_card.igrek *= AppConfig.Instance.dialogsMulty;
				_card.rot = int.Parse(_cards[c][3]);
				JSONArray _childs = _cards[c][6].AsArray;
				_card.childs_ids = new List<int>();
				for(int cc=0;cc<_childs.Count;cc++) {
					_card.childs_ids.Add(int.Parse(_childs[cc]));
				}
				
				// The node's string form carries surrounding quotes, which are trimmed off. A
				// value matching none of the names leaves every flag at its default.
				string blocked_mode = _cards[c][8].ToString();
				blocked_mode = blocked_mode.Substring(1, blocked_mode.Length-2);
				if(blocked_mode == "wax") {
					_card.wax_mode = true;
				} else if (blocked_mode == "wax_cure") {
					_card.wax_cure = true;
				} else if (blocked_mode == "infected") {
					_card.infected_mode = true;
				} else if (blocked_mode == "infected_cure") {
					_card.infected_cure = true;
				} else if (blocked_mode == "sand") {
					_card.sand_mode = true;
				} else if (blocked_mode == "sand_cure") {
					_card.sand_cure = true;
				}  else if (blocked_mode == "ice") {
					_card.ice_mode = true;
				}  else if (blocked_mode == "ice_cure") {
					_card.ice_cure = true;
				}  else if (blocked_mode == "cobweb") {
					_card.cobweb_mode = true;
				} else if (blocked_mode == "goal") {
					_card.goal = true;
				} else if (blocked_mode == "wild") {
					_card.wild_card = true;
				} else if (blocked_mode == "wood") {
					_card.wood_mode = true;
				}
				
				cards.Add(_card);
			}
		} else if(mode == "blitz") {
			lines = int.Parse((string)properties_json["lines"]);
			cards_table = int.Parse((string)properties_json["cards_table"]);
			key_card_1 = int.Parse((string)properties_json["key_card_1"]);
			key_card_2 = int.Parse((string)properties_json["key_card_2"]);
			timelines = int.Parse((string)properties_json["timelines"]);
			time_bonus = int.Parse((string)properties_json["time_bonus"]);
			level_time = int.Parse((string)properties_json["level_time"]);
		}
	}
	
	/// <summary>
	/// Drops the first and last character, the quotes of a JSON string, so the node's text must be
	/// at least two characters.
	/// </summary>
	private string NodeToString(JSONNode node) {
		string str = node.ToString();
		return str.Substring(1, str.Length-2);
	}
}
