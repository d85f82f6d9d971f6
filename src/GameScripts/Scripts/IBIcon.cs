using UnityEngine;

// LevelScene: the icon that marks the incidental booster's card; its ring's fill shows the time left.
public class IBIcon : MonoBehaviour
{
	public UISprite ring;
}
