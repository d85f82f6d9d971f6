/*
 * Shows a flag for the current language on a UI texture. Start maps locale codes to materials,
 * then a coroutine waits a frame, applies the matching material, sizes the hidden texture
 * pixel-perfect, and after one second scales it and shows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlagButtonManager : MonoBehaviour
{
	public UITexture flagTexture;

	public Material[] materials;

	private Dictionary<string, Material> localeToMaterial;

	private void Start()
	{
		localeToMaterial = new Dictionary<string, Material>();
		// Each index fixes one locale, so materials needs at least eleven entries in this order.
		localeToMaterial.Add("en", materials[0]);
		localeToMaterial.Add("de", materials[1]);
		localeToMaterial.Add("fr", materials[2]);
		localeToMaterial.Add("pt", materials[3]);
		localeToMaterial.Add("it", materials[4]);
		localeToMaterial.Add("el", materials[5]);
		localeToMaterial.Add("es", materials[6]);
		localeToMaterial.Add("tr", materials[7]);
		localeToMaterial.Add("sv", materials[8]);
		localeToMaterial.Add("nl", materials[9]);
		localeToMaterial.Add("nb", materials[10]);
		StartCoroutine(InitFlag());
	}

	private IEnumerator InitFlag()
	{
		yield return new WaitForEndOfFrame();
		// A language code with no entry in the map throws KeyNotFoundException.
		flagTexture.material = localeToMaterial[TextUtil.Instance.current_language];
		flagTexture.enabled = false;
		flagTexture.MakePixelPerfect();
		Vector3 baseScale = flagTexture.transform.localScale;
		yield return new WaitForSeconds(1f);
		flagTexture.transform.localScale = baseScale * 0.13f * AppConfig.Instance.dialogsMulty;
		flagTexture.enabled = true;
	}
}
