using UnityEngine;

// A pack of level placeholders (placeholdersPack_pf): Intro takes its 11 LevelPlaceholders by index and places them.
public class PlaceholdersPackManager : MonoBehaviour
{
	public LevelPlaceholder[] levels;
}
