/*
 * Shows a permanent booster slot in one of three states: locked with a padlock and a dark tint,
 * buyable with a dollar sign and a grey tint, or owned in full colour. Each mode sets the
 * ClickSender action, and only locked mode hooks ShowTip, which shows the unlock level for two
 * seconds. SetSize shrinks the sprite once to 0.56 of its pixel-perfect size and keeps it hidden
 * for a second meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PermanentBooster : MonoBehaviour
{
	public GameObject tip_pf;
	
	public GameObject padlock;
	public GameObject dollar;

	public UISprite booster;
	
	private int _unlock_level;
	private GameObject _tip_go;
	
	public void LockMode(int unlock_lvl)
	{
		_unlock_level = unlock_lvl;
		
		NGUITools.SetActive(padlock, true);
		NGUITools.SetActive(dollar, false);
		NGUITools.SetActive(booster.gameObject,true);
		
		// A 0.01 s colour tween applies the tint almost at once; 0.4 grey is darker than
		// Color.gray, which is 0.5.
		TweenColor.Begin(booster.gameObject, 0.01f, new Color(0.4f,0.4f,0.4f));
		
		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.click_sender_event.action = "tip";
		// BuyMode and OwnMode remove this handler, so a click shows the unlock tip only while the
		// slot is locked.
		cs.MouseClick += ShowTip;
		
		
		StartCoroutine(SetSize());
	}
	
	public void BuyMode()
	{
		NGUITools.SetActive(padlock, false);
		NGUITools.SetActive(dollar, true);
		NGUITools.SetActive(booster.gameObject, true);
		
		TweenColor.Begin(booster.gameObject, 0.01f, Color.gray);
		
		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.click_sender_event.action = "panel";
		cs.MouseClick -= ShowTip;
		
		StartCoroutine(SetSize());
	}
	
	public void OwnMode()
	{
		NGUITools.SetActive(padlock, false);
		NGUITools.SetActive(dollar, false);
		NGUITools.SetActive(booster.gameObject, true);
		
		TweenColor.Begin(booster.gameObject, 0.01f, Color.white);
		
		ClickSender cs = gameObject.GetComponent<ClickSender>();
		cs.is_locked = false;
		cs.click_sender_event.action = "panel";
		cs.MouseClick -= ShowTip;
		
		StartCoroutine(SetSize());
	}
	
	
	public void ShowTip(ClickSenderEvent cse)
	{
		// A click while the tip is showing does nothing; Invoke removes the tip after 2 seconds.
		if (_tip_go == null)
		{
			_tip_go = NGUITools.AddChild(gameObject, tip_pf);
			Tip tp = _tip_go.GetComponent<Tip>();
			
			
			// The unlock level fills the text's single argument.
			string message = TextUtil.Instance.GetText("text_unlock",new string[]{""+_unlock_level});
			tp.DressMe(message, new Vector3(0,35,0));
			Invoke("HideTip", 2);
		}
	}
	
	private void HideTip()
	{
		Destroy(_tip_go);
		_tip_go = null;
	}
	
	private bool inited = false;
	
	
	private IEnumerator SetSize()
	{
		// Only the first mode call sizes the sprite; later calls leave it as it is.
		if(inited)
		{
			yield break;
		}
		
		booster.enabled = false;
		
		yield return new WaitForEndOfFrame();
		booster.MakePixelPerfect();
		
		Vector3 baseScale = booster.transform.localScale;
		booster.transform.localScale *= 0.56f;
		
		yield return new WaitForSeconds(1);
		
		booster.enabled = true;
		
		// Rebuilds the scale from the saved base, so a base of 2 gives 1.12 whatever happened
		// during the one-second wait.
		booster.transform.localScale = baseScale * 0.56f;
		
		inited = true;
	}
}
