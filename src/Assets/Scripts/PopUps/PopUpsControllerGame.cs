using UnityEngine;

// LevelScene's pop-up controller (GameObject "Pop Ups Controller"): the level's pop-up panels are its inactive children until shown.
public class PopUpsControllerGame : PopUpsControllerBase
{
	public AudioClip next_card_audio;
	public TutorialPanelManager tutorialPanel;

	// The pop-ups open now: the active child panels. The waiting veil and the tutorial panel are not pop-ups.
	public int ActivatedPopUps()
	{
		int opened = 0;
		foreach (Transform child in transform)
		{
			if (waiting != null && child == waiting.transform)
			{
				continue;
			}
			if (tutorialPanel != null && child == tutorialPanel.transform)
			{
				continue;
			}
			if (child.gameObject.activeSelf)
			{
				opened++;
			}
		}
		return opened;
	}

	// A panel asked by the game: the end-booster offer is dressed with its booster type, resume and success.
	public void ShowPanel(GameEventArgs gea)
	{
		GameObject panel = ShowPanel(gea.panel_id);
		if (panel != null && gea.panel_id == "end_booster")
		{
			EndBoosterPopUp end_booster = panel.GetComponent<EndBoosterPopUp>();
			end_booster.DressMe(gea.type, gea.resume, gea.game_succes);
		}
	}

	// A panel over the one shown (the cash shop over the end-booster offer): the one shown stays open.
	public void ShowAdditionalPanel(string panel_name)
	{
		ShowPanel(panel_name);
	}

	public void GoToMap()
	{
		Application.LoadLevel("MapScene");
	}

	public void GoToPromo()
	{
		Application.LoadLevel("Promo");
	}
}
