using UnityEngine;

public class PopUpsController : PopUpsControllerBase
{
	// A panel over the one shown (the shop over a booster panel): the one shown stays open.
	public void ShowAdditionalPanel(string panel_name)
	{
		ShowPanel(panel_name);
	}
}
