// Stand-in for the on-screen debug console (an outside script on "UI Root (2D)"): a component the game switches on and off.
// Nothing is drawn and the engine stand-in offers no log hook, so it keeps no lines.
// Global namespace as in the game: in a file that says `using System;`, `Console` means this class, so write System.Console there.
using UnityEngine;

public class Console : MonoBehaviour
{
}
