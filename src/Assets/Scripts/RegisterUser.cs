/*
 * Unity component holding scene object references; at start it logs, then sets
 * notAllowPixelPerfect on the icon texture if one is assigned.
 */
using UnityEngine;
using UCSS;
using P31RestKit;


public class RegisterUser : MonoBehaviour {

	public GameObject fb_register_go;
	public GameObject input_name_txt_go;
	public GameObject register_btn_go;
	public GameObject coinsBonus;
	public UITexture fb_icon;

	void Start()
	{
		Debug.Log ("+++++++++++ RegisterUser::Start");

		// The icon may be left unassigned, so the null check avoids a null reference on the flag.
		if (fb_icon != null)
			fb_icon.notAllowPixelPerfect = true;

	}
}
