using UnityEngine;

// The size a font was made for; Login sizes the font from it for the screen.
public class DefSizeOfFont : MonoBehaviour
{
	/// <summary>
	/// This default is used only when the component sets no other size.
	/// </summary>
	public int size = 16;
}
