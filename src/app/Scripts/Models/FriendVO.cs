/*
 * Fills a friend entry from AMF data: text fields are cast, numbers are parsed leniently, and
 * highScores is split into per-level score and star arrays.
 */
using System;
using Amf;
using UnityEngine;

public class FriendVO : UserVO
{
	protected override void fillData(Amf3Object data)
	{
		is_friend = true;
		user_id = (string)data["userId"];
		username = (string)data["username"];
		photo_Path = (string)data["photoPath"];
		// TryParse leaves the field at 0 when the text is not a number, instead of throwing.
		int.TryParse(data["overallScore"].ToString(), out overall_score);
		int.TryParse(data["maxLevel"].ToString(), out max_level);
		hi_scores_stars = data["highScores"].ToString();
		
		if (!string.IsNullOrEmpty(hi_scores_stars)) {
			// Each comma-separated "score-stars" pair goes to index i, so "1200-3,800-2" sets
			// hi_scores[1]=800 and stars[1]=2; a malformed pair makes int.Parse throw.
			string[] pairs = hi_scores_stars.Split(new char[] {','});
			string pair = string.Empty;
			for (int i = 0; i < pairs.Length; i++) {
				pair = pairs[i];
				string[] pair_data = pair.Split(new char[] {'-'});
				hi_scores[i] = int.Parse(pair_data[0]);
				stars[i] = int.Parse(pair_data[1]);
			}
		}
	}
}
