/*
 * The player's own record. fillData repeats the UserVO parsing and also clamps levels, totals
 * stars, and reads current level, coins and cash.
 */
using Amf;
using UnityEngine;

public class PlayerVO : UserVO
{
	public int current_level;
	public int life_slots;
	public int overall_stars;
	public int coins;
	public int cash;
	public int lives;
	public float cash_difference;
	public float coins_difference;
	
	public Texture2D avatar;
	
	protected override void fillData(Amf3Object data)
	{
		overall_stars = 0;
		user_id = (string)data["userId"];
		username = (string)data["username"];
		photo_Path = (string)data["photoPath"];
		if (photo_Path == "https://sample.pic") {
			photo_Path = string.Empty;
		}
		the_value = (int)data["value"];
		treasures = (int)data["treasures"];
		overall_score = (int)data["overallScore"];
		max_level = (int)data["maxLevel"];
		hi_scores_stars = (string)data["highScores"] ?? string.Empty;
		// max_level ends at least 1, and at most LEVEL_BATCHING_MAX when that limit is positive.
		if(max_level < 1) max_level = 1;
		if(AppConfig.Instance.LEVEL_BATCHING_MAX > 0 && max_level > AppConfig.Instance.LEVEL_BATCHING_MAX) {
			max_level = AppConfig.Instance.LEVEL_BATCHING_MAX;
		}
		
		string[] pairs = hi_scores_stars.Split(new char[] {','});
		string pair = string.Empty;
		// "120-3,80-2" gives hi_scores {0:120, 1:80}, stars {0:3, 1:2} and overall_stars 5. A
		// string of one character or less is skipped.
		if (hi_scores_stars.Length > 1) {
			for (int i = 0; i < pairs.Length; i++)
			{
				pair = pairs[i];
				string[] pair_data = pair.Split(new char[] {'-'});
				hi_scores[i] = int.Parse(pair_data[0]);
				stars[i] = int.Parse(pair_data[1]);
				overall_stars += int.Parse(pair_data[1]);
			}
		}
		
		current_level = (int)data["currentLevel"];
		if(current_level < 1) current_level = 1;
		coins = (int)data["coins"];
		cash = (int)data["cash"];
	}
}
