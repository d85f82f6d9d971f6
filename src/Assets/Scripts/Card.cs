using UnityEngine;

// A card on the table or the deck (LevelScene); its members come with the level scene.
public class Card : MonoBehaviour
{
}
