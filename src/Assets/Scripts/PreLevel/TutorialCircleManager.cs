/*
 * Forwards clicks to the tutorial panel manager, passing the target field, action step and type
 * hidden from the Inspector.
 */
using UnityEngine;

public class TutorialCircleManager : MonoBehaviour
{

	public PreLevelTutorialPanelManager panelManager;

	
	[HideInInspector]
	public int targetField;
	[HideInInspector]
	public string actionStep;
	[HideInInspector]
	public string targetType;
	
	
	public void OnClick()
	{
		panelManager.BoxClicked(targetField, actionStep, targetType);
	}
}
