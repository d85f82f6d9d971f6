/*
 * Saves the result of a finished level. The constructor snapshots the level index and score.
 * Execute updates the local high score, stars, totals and treasure only on a new best, then sends
 * the save request and clears the pending differences. OnSuccess applies level advancement and
 * gold, then asks for lives. OnGetLivesSuccess sets lives and the refill time and raises
 * OnResponse. A failed request shows the connection panel, and OnResponse is not raised.
 */
using System;
using UnityEngine;

public class SaveUserProgressCommand
{
  public delegate void SendEvent(GameEventArgs gea);

  /// <summary>
  /// Must be set before Execute, since it decides whether the level's wild cards are sent.
  /// </summary>
  [HideInInspector]
  public bool levelSuccess;
  private int current_level;
  private int current_score;
  private int highscore;
  private RemoteManager _remote_manager;

  public event SendEvent OnResponse;

  public SaveUserProgressCommand()
  {
    // Scores are keyed from zero, so level 5 uses key 4.
    this.current_level = LevelModel.Instance.level.number - 1;
    this.current_score = LevelModel.Instance.score;
  }

  public void Execute(RemoteManager remote_manager)
  {
    this._remote_manager = remote_manager;
    if (PlayerModel.Instance.player.hi_scores.ContainsKey(this.current_level))
    {
      this.highscore = PlayerModel.Instance.player.hi_scores[this.current_level];
    }
    else
    {
      this.highscore = 0;
      // On a first play a 0 entry is added, so the key exists from then on.
      PlayerModel.Instance.player.hi_scores.Add(this.current_level, this.highscore);
    }
    // The score must be strictly greater; tying the old best changes nothing.
    if (this.current_score > this.highscore)
    {
      FacebookController.Instance.DoHighscoreCall(this.current_score);
      LevelModel.Instance.is_new_highscore = true;
      PlayerModel.Instance.player.hi_scores[this.current_level] = this.current_score;
      // Stars are recorded only along with a new high score.
      PlayerModel.Instance.player.stars[this.current_level] = LevelModel.Instance.stars;
      int overallScore = 0;
      // Only keys 0 to Count-1 are summed. With keys {0,1,3}, Count is 3 and key 3 is left out.
      // The star loop uses the same bound.
      for (int index = 0; index < PlayerModel.Instance.player.hi_scores.Count; ++index)
      {
        if (PlayerModel.Instance.player.hi_scores.ContainsKey(index))
          overallScore += PlayerModel.Instance.player.hi_scores[index];
      }
      int overallStars = PlayerModel.Instance.player.overall_stars;
      int totalStars = 0;
      for (int index = 0; index < PlayerModel.Instance.player.hi_scores.Count; ++index)
      {
        if (PlayerModel.Instance.player.stars.ContainsKey(index))
          totalStars += PlayerModel.Instance.player.stars[index];
      }
      PlayerModel.Instance.player.overall_stars = totalStars;
      // Treasures are checked only when the star total rose.
      if (totalStars > overallStars)
      {
        for (int index = 0; index < AppConfig.Instance.TREASURES.Count; ++index)
        {
          TreasureVO treasure = AppConfig.Instance.TREASURES[index];
          // A treasure counts when its id is at or past the number already won and the new total
          // lands exactly on its stars, or crosses them from below. For example, 8 stars rising to
          // 12 passes a treasure set at 10. The break awards at most one treasure per save.
          if (treasure.id >= PlayerModel.Instance.player.treasures && (totalStars == treasure.stars || overallStars < treasure.stars && totalStars > treasure.stars))
          {
            PlayerModel.Instance.player.coins_difference += treasure.coins;
            PlayerModel.Instance.player.cash_difference += treasure.cash;
            LevelModel.Instance.is_treasure_won = true;
            ++PlayerModel.Instance.player.treasures;
            ++PlayerModel.Instance.player.treasures_added;
            break;
          }
        }
      }
      PlayerModel.Instance.player.overall_score = overallScore;
    }
    Amf.Amf3Array parameters = new Amf.Amf3Array();
    // Sends the player's current_level, not the zero-based index taken in the constructor.
    parameters.DenseArray.Add(PlayerModel.Instance.player.current_level);
    parameters.DenseArray.Add(LevelModel.Instance.score);
    parameters.DenseArray.Add(LevelModel.Instance.stars);
    parameters.DenseArray.Add(PlayerModel.Instance.player.coins_difference);
    parameters.DenseArray.Add(PlayerModel.Instance.player.cash_difference);
    parameters.DenseArray.Add(PlayerModel.Instance.player.treasures_added);
    Amf.Amf3Array wildCards = new Amf.Amf3Array();
    if (this.levelSuccess)
    {
      for (int index = 0; index < LevelModel.Instance.wc_to_save.Count; ++index)
        wildCards.AssociativeArray.Add(LevelModel.Instance.wc_to_save[index], 1);
    }
    parameters.DenseArray.Add(wildCards);
    AMFRequest request = new AMFRequest(AppConfig.Instance.USER_SERVICE, AppConfig.Instance.SAVE_USER_DATA_METHOD, parameters);
    request.successHandler += this.OnSuccess;
    request.failHandler += this.OnFail;
    this._remote_manager.Call(request);
    // The differences are cleared as soon as the request is sent, before any reply arrives.
    PlayerModel.Instance.player.coins_difference = 0.0f;
    PlayerModel.Instance.player.cash_difference = 0.0f;
    PlayerModel.Instance.player.treasures_added = 0;
  }

  private void OnSuccess(object data)
  {
    if (PlayerModel.Instance.player.max_level < 1)
      PlayerModel.Instance.player.max_level = 1;
    if (data != null)
    {
      object source = ((AMFResponse) data).body.Content;
      bool hasAdvanced = (bool) Amf.Resolver.Resolve(source, "hasAdvancedLevel");
      int goldWon = int.Parse(Amf.Resolver.Resolve(source, "goldWon").ToString());
      // A positive batching cap that has been reached blocks advancement, even when the server
      // reports it.
      if (AppConfig.Instance.LEVEL_BATCHING_MAX > 0 && AppConfig.Instance.LEVEL_BATCHING_MAX == PlayerModel.Instance.player.max_level)
        hasAdvanced = false;
      if (hasAdvanced)
      {
        ++PlayerModel.Instance.player.max_level;
        PlayerModel.Instance.player.current_level = PlayerModel.Instance.player.max_level;
        LevelModel.Instance.has_advanced_level = true;
      }
      PlayerModel.Instance.player.coins += goldWon;
      LevelModel.Instance.gold_won = goldWon;
    }
    // Lives are requested even when the save reply carried no data.
    Amf.Amf3Array parameters = new Amf.Amf3Array();
    AMFRequest request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, parameters);
    request.successHandler += this.OnGetLivesSuccess;
    request.failHandler += this.OnFail;
    this._remote_manager.Call(request);
  }

  private void OnGetLivesSuccess(object data)
  {
    if (data != null)
    {
      object source = ((AMFResponse) data).body.Content;
      // Lives arrive as a fraction. With 2.25 lives and a refill time of 1800, the player has 2
      // lives, 450 seconds have elapsed, and the next life is due at current_time plus 1350.
      double wholeLives = Math.Floor((double) Amf.Resolver.Resolve(source, "lives"));
      PlayerModel.Instance.player.lives = (int) wholeLives;
      PlayerModel.Instance.player.life_slots = (int) Amf.Resolver.Resolve(source, "lifeSlots");
      if (PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots)
      {
        double elapsed = ((double) Amf.Resolver.Resolve(source, "lives") - (double) (int) wholeLives) * AppConfig.Instance.LIFE_REFILL_TIME;
        double remaining = AppConfig.Instance.LIFE_REFILL_TIME - elapsed;
        double roundedRemaining = Math.Round(remaining);
        double refillAt = ChronoModel.Instance.current_time + roundedRemaining;
        ChronoModel.Instance.life_refill_time = (int) refillAt;
      }
      else
        ChronoModel.Instance.life_refill_time = 0.0;
    }
    if (this.OnResponse == null)
      return;
    // Listeners get null, so they learn only that both requests finished.
    this.OnResponse(null);
  }

  /// <summary>
  /// Used for both requests.
  /// </summary>
  private void OnFail(object data)
  {
    AppConfig.Instance.popupsController.ShowPanel("connection_problem");
  }
}
