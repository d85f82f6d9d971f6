/*
 * Shows the flag for the active language and opens the language popup when the change button is
 * clicked. Awake pairs each of the 11 language codes with a flag object, hides them all and shows
 * only the current language's flag. UpdateFlag repeats that for the code in a click event and is
 * reached through LanguagesPanel's SendClick event and by a direct call from LanguagesPanel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageSelector : MonoBehaviour {

	public GameObject pop_ups_controller_go;	
	
	public GameObject belgium_go;
	public GameObject france_go;
	public GameObject germany_go;
	public GameObject greece_go;
	public GameObject italy_go;
	public GameObject norway_go;
	public GameObject portugal_go;
	public GameObject spain_go;
	public GameObject sweden_go;
	public GameObject turkey_go;
	public GameObject us_go;
	
	public GameObject change_lang_go;
	
	public GameObject languages_go;
	
	private PopUpsController _pop_ups_controller;
	
	//All available languages
	private string[] _langs = new string[11] {"de","el","en","es","fr","it","nb","nl","pt","sv","tr" };
	private Dictionary<string,GameObject> _current_flags;
	
	private float _y = 104f;
	
	// Use this for initialization
	void Awake () {
		_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsController>();
		
		_current_flags = new Dictionary<string, GameObject>();
		
		// Codes are paired with flags by array index, so "en" maps to us_go and "nl" to
		// belgium_go; reordering _langs changes the pairing.
		_current_flags.Add(_langs[0],germany_go);
		_current_flags.Add(_langs[1],greece_go);
		_current_flags.Add(_langs[2],us_go);
		_current_flags.Add(_langs[3],spain_go);
		_current_flags.Add(_langs[4],france_go);
		_current_flags.Add(_langs[5],italy_go);
		_current_flags.Add(_langs[6],norway_go);
		_current_flags.Add(_langs[7],belgium_go);
		_current_flags.Add(_langs[8],portugal_go);
		_current_flags.Add(_langs[9],sweden_go);
		_current_flags.Add(_langs[10],turkey_go);
		
		foreach(KeyValuePair<string,GameObject> kvp in _current_flags) {
			GameObject flag_go = kvp.Value;
			NGUITools.SetActive(flag_go,false);
		}
		
		// The current language must be one of the 11 codes; otherwise the dictionary lookup throws
		// KeyNotFoundException.
		GameObject current_flag_go = _current_flags[TextUtil.Instance.current_language];
		NGUITools.SetActive(current_flag_go,true);
		
		ClickSender change_lang_cs = change_lang_go.GetComponent<ClickSender>();
		change_lang_cs.MouseClick += ChangeLanguage;
		
		LanguagesPanel languages = languages_go.GetComponent<LanguagesPanel>();
		languages.SendClick += UpdateFlag;
		
	}
	
	public void UpdateFlag(ClickSenderEvent cse) {
		foreach(KeyValuePair<string,GameObject> kvp in _current_flags) {
			GameObject flag_go = kvp.Value;
			NGUITools.SetActive(flag_go,false);
		}
		// cse.id must be one of the codes; LanguagesPanel sets each flag's event id to its code.
		GameObject current_flag_go = _current_flags[cse.id];
		NGUITools.SetActive(current_flag_go,true);
	}
	
	private void ChangeLanguage (ClickSenderEvent cse) {
		_pop_ups_controller.ShowPanel("language");
	}
	
	
}
