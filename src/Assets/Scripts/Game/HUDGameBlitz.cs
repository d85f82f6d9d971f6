using UnityEngine;

// LevelScene HUD of the old blitz table (TableWithCardsBlitz only looks it up).
public class HUDGameBlitz : MonoBehaviour
{
}
