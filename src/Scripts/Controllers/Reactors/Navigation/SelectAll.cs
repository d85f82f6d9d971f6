/*
 * Each MarkMe call flips the marked flag, shows or hides the check mark to match, and returns the
 * new state.
 */
using UnityEngine;

public class SelectAll : MonoBehaviour {

	public GameObject check_mark_go;
	
	private bool _is_marked;
	
	public bool MarkMe() {
		_is_marked = !_is_marked;
		NGUITools.SetActive(check_mark_go,_is_marked);
		return _is_marked;
	}
	
	
}
