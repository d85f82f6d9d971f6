/*
 * Language picker panel: each of the 11 flags is a button tagged with its language code. Awake
 * writes each code into its flag's ClickSender event, subscribes ChangeLanguage and sets each
 * flag's collider to 22x15. A click saves the code in PlayerPrefs, updates the flag shown by
 * LanguageSelector and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguagesPanel : MonoBehaviour {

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
	
	public GameObject language_selector_go;
	
	public delegate void SendEvent(ClickSenderEvent cse);
	public event SendEvent SendClick;
	
	//All available languages
	private string[] _langs = new string[11] {"de","el","en","es","fr","it","nb","nl","pt","sv","tr" };
	private Dictionary<string,GameObject> _current_flags;
	
	private float _y = 104f;
	
	// Use this for initialization
	void Awake () {
		
		_current_flags = new Dictionary<string, GameObject>();
		
		// Same index pairing of codes and flags as in LanguageSelector, so both classes must keep
		// the same order.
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
			ClickSender cs = flag_go.GetComponent<ClickSender>();
			cs.click_sender_event.id = kvp.Key;
			cs.MouseClick += ChangeLanguage;
			
			BoxCollider flag_collider = flag_go.GetComponent<BoxCollider>();
			flag_collider.size = new Vector3(22, 15, 0);
			
		}
		
		
		
	}
	
	private void ChangeLanguage (ClickSenderEvent cse) {
		
		// The key ends with the app version, so the choice is saved under a separate key for each
		// version.
		PlayerPrefs.SetString("s_t_lang" + AppConfig.Instance.app_version, cse.id);
		LanguageSelector language_selector = language_selector_go.GetComponent<LanguageSelector>();
		language_selector.UpdateFlag(cse);
		
		// Deactivates this panel once a language is picked.
		NGUITools.SetActive(gameObject,false);
	}
	
	
}
