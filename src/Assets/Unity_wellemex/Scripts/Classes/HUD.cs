using UnityEngine;

// MapScene: the map's HUD, where the treasure's coins and cash fly to. It shows the player's coins and lives, kept up to date by
// PlayerModel.DataUpdate, and the lives' timer that ChronoModel ticks ("text_timeLeft" / "text_daysLeft" with the time).
public class HUD : MonoBehaviour
{
	public UILabel coins_label;
	public UILabel lives_label;
	public UILabel lives_time_label;

	void OnEnable()
	{
		// Paired with the removals in OnDisable, so a disabled HUD gets no callbacks.
		PlayerModel.Instance.DataUpdate += UpdateHud;
		ChronoModel.Instance.Tick += UpdateTimer;
		// Filled now, not at the first event.
		UpdateHud();
		UpdateTimer();
	}

	public void UpdateHud()
	{
		coins_label.text = PlayerModel.Instance.player.coins.ToString();
		lives_label.text = PlayerModel.Instance.player.lives.ToString();
	}

	void UpdateTimer()
	{
		string time = ChronoModel.Instance.lives_time;
		// Without a locale name only the bare time shows, with no leading space.
		if (ChronoModel.Instance.locale_name != string.Empty)
		{
			time = TextUtil.Instance.GetText(ChronoModel.Instance.locale_name) + " " + time;
		}
		lives_time_label.text = time;
	}

	void OnDisable()
	{
		PlayerModel.Instance.DataUpdate -= UpdateHud;
		ChronoModel.Instance.Tick -= UpdateTimer;
	}
}
