using UnityEngine;

// MapScene: the map's HUD, where the treasure's coins and cash fly to. Intro only looks it up.
public class HUD : MonoBehaviour
{
}
