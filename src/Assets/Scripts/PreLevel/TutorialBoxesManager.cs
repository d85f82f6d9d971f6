/*
 * Forwards a tutorial box click to the pre-level panel manager as type "box", and shows or hides
 * both box renderers together.
 */
using UnityEngine;

public class TutorialBoxesManager : MonoBehaviour
{

	public PreLevelTutorialPanelManager panelManager;
	public Renderer box1;
	public Renderer box2;

	[HideInInspector]
	public int targetField;
	[HideInInspector]
	public string actionStep;
	
	
	void OnClick()
	{
		panelManager.BoxClicked(targetField, actionStep, "box");
	}
	
	public void EnableBoxRenderers(){		
		box1.enabled = true;
		box2.enabled = true;
	}
	
	public void DisableBoxRenderers(){
		box1.enabled = false;
		box2.enabled = false;
	}
}
