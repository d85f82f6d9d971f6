/*
 * Runs short guided tutorials on the pre-level booster screen, one each for tutorials 5, 10, 20
 * and 54, in two steps. A StartTutorialN coroutine highlights one booster with a circle, an arrow
 * and a title/description panel, then gives the circle an actionStep that names the step-one
 * coroutine in BoxClicked. That coroutine selects the booster on preLevelPanel, hides the circle
 * and text, and moves a highlight box over the play button, whose actionStep names the step-two
 * method that starts the level and hides this panel. OnClickAction decides what a click on this
 * panel's own object does, mostly a punch-scale nudge of the active highlight.
 */
using UnityEngine;
using System.Collections;

public class PreLevelTutorialPanelManager : MonoBehaviour
{
	/// <summary>
	/// Hidden from the Inspector, so it has to be assigned from code before Start runs, because
	/// Start reads tablet_mode from it.
	/// </summary>
	[HideInInspector]
	public PreLevelPuzzle preLevelPanel;
	public Transform arrow;
	public TutorialTextPanelManager textPanel;
	public UISprite background;
	public TutorialCircleManager tutorialCircle;
	public TutorialBoxesManager tutorialBoxes;
	/// <summary>
	/// Shared by the circle and box punches: the local scale the target had before its latest
	/// punch, used to undo a punch that is cut short.
	/// </summary>
	Vector3 scaleBeforePunch;
	/// <summary>
	/// Puts the panel at z = -48 in its parent; in tablet mode it also moves right by 130 *
	/// dialogsMulty, e.g. x = 260 when dialogsMulty is 2.
	/// </summary>
	void Start()
	{
		transform.localPosition = new Vector3(0f,0f,-48f);
		if(preLevelPanel.tablet_mode)
			transform.localPosition += new Vector3(130f,0f,0f)*AppConfig.Instance.dialogsMulty;
	}
	/// <summary>
	/// The coroutines below switch this between "none", "Tutorial5Step1Help" and
	/// "Tutorial5Step1HelpBox". It starts as null, which falls through to the default warning in
	/// OnClick.
	/// </summary>
	string OnClickAction;
	/// <summary>
	/// NGUI sends OnClick when this object's collider is clicked; the action is chosen by name from
	/// OnClickAction, and an unknown name only logs a warning.
	/// </summary>
	void OnClick()
	{
		switch(OnClickAction)
		{
		case "none":
			break;
		case "close":
			NGUITools.SetActive(gameObject,false);
			break;
		case "Tutorial5Step1Help":
			Tutorial5Step1Help();
			break;
		case "Tutorial5Step1HelpBox":
			Tutorial5Step1HelpBox();
			break;
		default:
			Debug.LogWarning("[PreLevelTutorialPanelManager] [OnClick] action parse error! this.OnClickAction = "+OnClickAction);
			break;
		}
	}
	/// <summary>
	/// The actionStep strings the tutorial coroutines give tutorialCircle and tutorialBoxes match
	/// these cases. Step-one actions are coroutines and are started here, while step-two actions
	/// run at once. "none" does nothing, so a click while a step is still being set up is dropped.
	/// </summary>
	public void BoxClicked(int targetField,string actionName,string targetType="box")
	{
		switch(actionName)
		{
		case "none":
			break;
		case "Tutorial5Step1Action":
			StartCoroutine(Tutorial5Step1Action());
			break;
		case "Tutorial5Step2Action":
			Tutorial5Step2Action();
			break;
		case "Tutorial10Step1Action":
			StartCoroutine(Tutorial10Step1Action());
			break;
		case "Tutorial10Step2Action":
			Tutorial10Step2Action();
			break;
		case "Tutorial20Step1Action":
			StartCoroutine(Tutorial20Step1Action());
			break;
		case "Tutorial20Step2Action":
			Tutorial20Step2Action();
			break;
		case "Tutorial54Step1Action":
			StartCoroutine(Tutorial54Step1Action());
			break;
		case "Tutorial54Step2Action":
			Tutorial54Step2Action();
			break;
		default:
			Debug.LogWarning("[PreLevelTutorialPanelManager] [BoxClicked] action parse error! actionName = "+actionName);
			break;
		}
	}
	#region tutorial
	/// <summary>
	/// Step one of tutorial 5, on booster_4. Clicks are disabled first. After 0.1 s the circle is
	/// placed, sized and shown. After another 0.1 s it is armed with its action, and the arrow and
	/// text panel appear.
	/// </summary>
	public IEnumerator StartTutorial5(){
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		preLevelPanel.booster_4.InitForTutorial();
		// Non-tablet trace with dialogsMulty 1: 190 + 25 here, then -45 below, puts the circle at
		// booster.y + 170 with scale 0.5. In tablet mode it sits at booster.y + 15 with scale 0.5
		// * 0.7 = 0.35.
		Vector3 _pos = preLevelPanel.booster_4.transform.localPosition+new Vector3(0f,190f,0f)*AppConfig.Instance.dialogsMulty+
			new Vector3(0f,25f,0f)*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialCircle.transform.localPosition = _pos;
		tutorialCircle.transform.localScale = new Vector3(0.5f,0.5f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (300f,300f,1f)*AppConfig.Instance.dialogsMulty;
		if(preLevelPanel.tablet_mode){
			tutorialCircle.transform.localScale *= 0.7f;
			_pos = preLevelPanel.booster_4.transform.localPosition+new Vector3(0f,15f,0f)*AppConfig.Instance.dialogsMulty;
			_pos.z = -10f;
			tutorialCircle.transform.localPosition = _pos;
		}else{
			_pos.y -= 45f*AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = _pos;
		}
		NGUITools.SetActive(tutorialCircle.gameObject,true);
		yield return new WaitForSeconds(0.1f);
		// The circle is armed only after the extra 0.1 s wait, so it cannot fire
		// Tutorial5Step1Action before it is placed and visible.
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial5Step1Action";
		OnClickAction = "Tutorial5Step1Help";
		// The arrow and text are placed from _pos lowered by 90. For non-tablet with dialogsMulty
		// 1, _pos.y becomes booster.y + 80. That puts the arrow at booster.y + 270 and the text
		// panel at booster.y + 260, 200 to the left.
		_pos.y -= 90f*AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(_pos.x,_pos.y+190f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		textPanel.transform.localPosition = new Vector3(_pos.x-200f*AppConfig.Instance.dialogsMulty,_pos.y+180f*AppConfig.Instance.dialogsMulty,-10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_wild_card"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_wild_card"));
	}
	/// <summary>
	/// Punches the circle's scale by half its current size over 0.5 s. Any punch still running is
	/// destroyed and the scale reset to scaleBeforePunch first, so repeated clicks don't start a
	/// new punch from a mid-punch size.
	/// </summary>
	void Tutorial5Step1Help()
	{
		iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
		if(tw!=null)
		{
			Destroy(tw);
			tutorialCircle.transform.localScale = scaleBeforePunch;
		}
		scaleBeforePunch = tutorialCircle.transform.localScale;
		Hashtable hash = new Hashtable();
		hash.Add("amount",tutorialCircle.transform.localScale*0.5f);
		hash.Add("islocal",true);
		hash.Add("time",0.5f);
		iTween.PunchScale(tutorialCircle.gameObject,hash);
	}
	/// <summary>
	/// Same punch as Tutorial5Step1Help but on tutorialBoxes; both read and write the one
	/// scaleBeforePunch field.
	/// </summary>
	void Tutorial5Step1HelpBox()
	{
		iTween tw = tutorialBoxes.gameObject.GetComponent<iTween>();
		if(tw!=null)
		{
			Destroy(tw);
			tutorialBoxes.transform.localScale = scaleBeforePunch;
		}
		scaleBeforePunch = tutorialBoxes.transform.localScale;
		Hashtable hash = new Hashtable();
		hash.Add("amount",tutorialBoxes.transform.localScale*0.5f);
		hash.Add("islocal",true);
		hash.Add("time",0.5f);
		iTween.PunchScale(tutorialBoxes.gameObject,hash);
	}
	/// <summary>
	/// Step two setup of tutorial 5. It runs when BoxClicked receives the circle's
	/// "Tutorial5Step1Action".
	/// </summary>
	IEnumerator Tutorial5Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		// After 0.2 s any leftover punch tween on the circle is destroyed. The further 0.1 s wait
		// lets Unity finish that deferred Destroy before the circle is hidden.
		yield return new WaitForSeconds(0.2f);
		{
			iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
			if(tw!=null)
			{
				Destroy(tw);
				yield return new WaitForSeconds(0.1f);
			}
		}
		NGUITools.SetActive(tutorialCircle.gameObject,false);
		// Selects the booster the way a booster button click would, passing id_int 3 and
		// AppConfig.BOOST_WILD_CARD to SelectBooster.
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 3;
		cse.id = AppConfig.BOOST_WILD_CARD;
		preLevelPanel.SelectBooster(cse);
		// Box placement times dialogsMulty. Non-tablet ends at play_btn.y + 170 with scale (1.05,
		// 0.8). Tablet sits exactly on the play button at (0.85, 0.7). The first placement at +190
		// is overwritten in both branches.
		Vector3 _pos = preLevelPanel.play_btn.transform.localPosition;
		_pos.y += 190f*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialBoxes.transform.localPosition = _pos;
		tutorialBoxes.transform.localScale = new Vector3(0.85f,0.7f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialBoxes.gameObject.GetComponent<BoxCollider> ().size = new Vector3(420f,160f,1f)*AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialBoxes.gameObject,true);
		if(preLevelPanel.tablet_mode){
			_pos = preLevelPanel.play_btn.transform.localPosition;
			_pos.z = -10f;
			tutorialBoxes.transform.localPosition = _pos;
		}else{
			_pos.y -= 20f*AppConfig.Instance.dialogsMulty;
			tutorialBoxes.transform.localPosition = _pos;
			tutorialBoxes.transform.localScale = new Vector3(1.05f,0.8f,1f)*AppConfig.Instance.dialogsMulty;
		}
		// The arrow is turned off and back on around its move and ends 90 * dialogsMulty above the
		// boxes' final position.
		NGUITools.SetActive(arrow.gameObject,false);
		arrow.localPosition = new Vector3(_pos.x,_pos.y+90f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		NGUITools.SetActive(textPanel.gameObject,false);
		// After 0.3 s the boxes are armed with step two. From then on, clicks on this panel punch
		// the boxes instead of the circle.
		yield return new WaitForSeconds(0.3f);
		tutorialBoxes.targetField = -1;
		tutorialBoxes.actionStep = "Tutorial5Step2Action";
		OnClickAction = "Tutorial5Step1HelpBox";
	}
	/// <summary>
	/// Last step: the level starts through Play(null) and this panel hides itself, which ends the
	/// tutorial.
	/// </summary>
	void Tutorial5Step2Action()
	{
		preLevelPanel.Play(null);
		NGUITools.SetActive(this.gameObject,false);
	}
	#endregion
	#region tutorial10
	/// <summary>
	/// Same flow as StartTutorial5 but on booster_2 with the extra joker texts. The text panel goes
	/// 200 to the right of the arrow instead of the left.
	/// </summary>
	public IEnumerator StartTutorial10(){
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		preLevelPanel.booster_2.InitForTutorial();
		Vector3 _pos = preLevelPanel.booster_2.transform.localPosition+new Vector3(0f,190f,0f)*AppConfig.Instance.dialogsMulty+
			new Vector3(0f,25f,0f)*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialCircle.transform.localPosition = _pos;
		tutorialCircle.transform.localScale = new Vector3(0.5f,0.5f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (300f,300f,1f)*AppConfig.Instance.dialogsMulty;
		if(preLevelPanel.tablet_mode){
			tutorialCircle.transform.localScale *= 0.7f;
			_pos = preLevelPanel.booster_2.transform.localPosition+new Vector3(0f,15f,0f)*AppConfig.Instance.dialogsMulty;
			_pos.z = -10f;
			tutorialCircle.transform.localPosition = _pos;
		}else{
			_pos.y -= 45f*AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = _pos;
		}
		NGUITools.SetActive(tutorialCircle.gameObject,true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial10Step1Action";
		// Reuses the circle punch from tutorial 5; it only touches tutorialCircle, so it fits
		// every tutorial.
		OnClickAction = "Tutorial5Step1Help";
		_pos.y -= 90f*AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(_pos.x,_pos.y+190f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		// Placed to the right, unlike tutorials 5 and 54.
		textPanel.transform.localPosition = new Vector3(_pos.x+200f*AppConfig.Instance.dialogsMulty,_pos.y+180f*AppConfig.Instance.dialogsMulty,-10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_joker"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_joker"));
	}
	/// <summary>
	/// Same as Tutorial5Step1Action except the booster selected: id_int 1 with
	/// AppConfig.BOOST_EXTRA_JOKER.
	/// </summary>
	IEnumerator Tutorial10Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.2f);
		{
			iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
			if(tw!=null)
			{
				Destroy(tw);
				yield return new WaitForSeconds(0.1f);
			}
		}
		NGUITools.SetActive(tutorialCircle.gameObject,false);
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 1;
		cse.id = AppConfig.BOOST_EXTRA_JOKER;
		preLevelPanel.SelectBooster(cse);
		Vector3 _pos = preLevelPanel.play_btn.transform.localPosition;
		_pos.y += 190f*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialBoxes.transform.localPosition = _pos;
		tutorialBoxes.transform.localScale = new Vector3(0.85f,0.7f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialBoxes.gameObject.GetComponent<BoxCollider> ().size = new Vector3(420f,160f,1f)*AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialBoxes.gameObject,true);
		if(preLevelPanel.tablet_mode){
			_pos = preLevelPanel.play_btn.transform.localPosition;
			_pos.z = -10f;
			tutorialBoxes.transform.localPosition = _pos;
		}else{
			_pos.y -= 20f*AppConfig.Instance.dialogsMulty;
			tutorialBoxes.transform.localPosition = _pos;
			tutorialBoxes.transform.localScale = new Vector3(1.05f,0.8f,1f)*AppConfig.Instance.dialogsMulty;
		}
		NGUITools.SetActive(arrow.gameObject,false);
		arrow.localPosition = new Vector3(_pos.x,_pos.y+90f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		NGUITools.SetActive(textPanel.gameObject,false);
		yield return new WaitForSeconds(0.3f);
		tutorialBoxes.targetField = -1;
		tutorialBoxes.actionStep = "Tutorial10Step2Action";
		// Reuses the box punch from tutorial 5.
		OnClickAction = "Tutorial5Step1HelpBox";
	}
	/// <summary>
	/// Same ending as Tutorial5Step2Action.
	/// </summary>
	void Tutorial10Step2Action()
	{
		preLevelPanel.Play(null);
		NGUITools.SetActive(this.gameObject,false);
	}
	#endregion
	#region  tutorial20
	/// <summary>
	/// Same flow as StartTutorial5 on booster_1 with the extra cards texts, with the text panel to
	/// the right.
	/// </summary>
	public IEnumerator StartTutorial20(){
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		preLevelPanel.booster_1.InitForTutorial();
		Vector3 _pos = preLevelPanel.booster_1.transform.localPosition+new Vector3(0f,190f,0f)*AppConfig.Instance.dialogsMulty+
			new Vector3(0f,25f,0f)*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialCircle.transform.localPosition = _pos;
		tutorialCircle.transform.localScale = new Vector3(0.5f,0.5f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (300f,300f,1f)*AppConfig.Instance.dialogsMulty;
		if(preLevelPanel.tablet_mode){
			tutorialCircle.transform.localScale *= 0.7f;
			_pos = preLevelPanel.booster_1.transform.localPosition+new Vector3(0f,15f,0f)*AppConfig.Instance.dialogsMulty;
			_pos.z = -10f;
			tutorialCircle.transform.localPosition = _pos;
		}else{
			_pos.y -= 45f*AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = _pos;
		}
		NGUITools.SetActive(tutorialCircle.gameObject,true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial20Step1Action";
		OnClickAction = "Tutorial5Step1Help";
		_pos.y -= 90f*AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(_pos.x,_pos.y+190f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		textPanel.transform.localPosition = new Vector3(_pos.x+200f*AppConfig.Instance.dialogsMulty,_pos.y+180f*AppConfig.Instance.dialogsMulty,-10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_cards"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_cards"));
	}
	/// <summary>
	/// Same as Tutorial5Step1Action but selects id_int 0 with AppConfig.BOOST_EXTRA_CARDS.
	/// </summary>
	IEnumerator Tutorial20Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.2f);
		{
			iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
			if(tw!=null)
			{
				Destroy(tw);
				yield return new WaitForSeconds(0.1f);
			}
		}
		NGUITools.SetActive(tutorialCircle.gameObject,false);
		ClickSenderEvent cse = new ClickSenderEvent();
		cse.id_int = 0;
		cse.id = AppConfig.BOOST_EXTRA_CARDS;
		preLevelPanel.SelectBooster(cse);
		Vector3 _pos = preLevelPanel.play_btn.transform.localPosition;
		_pos.y += 190f*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialBoxes.transform.localPosition = _pos;
		tutorialBoxes.transform.localScale = new Vector3(0.85f,0.7f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialBoxes.gameObject.GetComponent<BoxCollider> ().size = new Vector3(420f,160f,1f)*AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialBoxes.gameObject,true);
		if(preLevelPanel.tablet_mode){
			_pos = preLevelPanel.play_btn.transform.localPosition;
			_pos.z = -10f;
			tutorialBoxes.transform.localPosition = _pos;
		}else{
			_pos.y -= 20f*AppConfig.Instance.dialogsMulty;
			tutorialBoxes.transform.localPosition = _pos;
			tutorialBoxes.transform.localScale = new Vector3(1.05f,0.8f,1f)*AppConfig.Instance.dialogsMulty;
		}
		NGUITools.SetActive(arrow.gameObject,false);
		arrow.localPosition = new Vector3(_pos.x,_pos.y+90f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		NGUITools.SetActive(textPanel.gameObject,false);
		yield return new WaitForSeconds(0.3f);
		tutorialBoxes.targetField = -1;
		tutorialBoxes.actionStep = "Tutorial20Step2Action";
		OnClickAction = "Tutorial5Step1HelpBox";
	}
	/// <summary>
	/// Same ending as Tutorial5Step2Action.
	/// </summary>
	void Tutorial20Step2Action()
	{
		preLevelPanel.Play(null);
		NGUITools.SetActive(this.gameObject,false);
	}
	#endregion
	#region tutorial54
	/// <summary>
	/// Same flow as StartTutorial5 on booster_5 with the extra time texts. As in tutorial 5, the
	/// text panel sits 200 to the left.
	/// </summary>
	public IEnumerator StartTutorial54(){
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.1f);
		preLevelPanel.booster_5.InitForTutorial();
		Vector3 _pos = preLevelPanel.booster_5.transform.localPosition+new Vector3(0f,190f,0f)*AppConfig.Instance.dialogsMulty+
			new Vector3(0f,25f,0f)*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialCircle.transform.localPosition = _pos;
		tutorialCircle.transform.localScale = new Vector3(0.5f,0.5f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialCircle.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (300f,300f,1f)*AppConfig.Instance.dialogsMulty;
		if(preLevelPanel.tablet_mode){
			tutorialCircle.transform.localScale *= 0.7f;
			_pos = preLevelPanel.booster_5.transform.localPosition+new Vector3(0f,15f,0f)*AppConfig.Instance.dialogsMulty;
			_pos.z = -10f;
			tutorialCircle.transform.localPosition = _pos;
		}else{
			_pos.y -= 45f*AppConfig.Instance.dialogsMulty;
			tutorialCircle.transform.localPosition = _pos;
		}
		NGUITools.SetActive(tutorialCircle.gameObject,true);
		yield return new WaitForSeconds(0.1f);
		tutorialCircle.targetField = -1;
		tutorialCircle.actionStep = "Tutorial54Step1Action";
		OnClickAction = "Tutorial5Step1Help";
		_pos.y -= 90f*AppConfig.Instance.dialogsMulty;
		arrow.localPosition = new Vector3(_pos.x,_pos.y+190f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		textPanel.transform.localPosition = new Vector3(_pos.x-200f*AppConfig.Instance.dialogsMulty,_pos.y+180f*AppConfig.Instance.dialogsMulty,-10f);
		textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_time"));
		textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_time"));
	}
	/// <summary>
	/// Same as Tutorial5Step1Action but selects AppConfig.BOOST_EXTRA_TIME.
	/// </summary>
	IEnumerator Tutorial54Step1Action()
	{
		OnClickAction = "none";
		tutorialCircle.actionStep = "none";
		yield return new WaitForSeconds(0.2f);
		{
			iTween tw = tutorialCircle.gameObject.GetComponent<iTween>();
			if(tw!=null)
			{
				Destroy(tw);
				yield return new WaitForSeconds(0.1f);
			}
		}
		NGUITools.SetActive(tutorialCircle.gameObject,false);
		ClickSenderEvent cse = new ClickSenderEvent();
		// The same id_int 0 as tutorial 20; the two selections differ only in cse.id.
		cse.id_int = 0;
		cse.id = AppConfig.BOOST_EXTRA_TIME;
		preLevelPanel.SelectBooster(cse);
		Vector3 _pos = preLevelPanel.play_btn.transform.localPosition;
		_pos.y += 190f*AppConfig.Instance.dialogsMulty;
		_pos.z = -10f;
		tutorialBoxes.transform.localPosition = _pos;
		tutorialBoxes.transform.localScale = new Vector3(0.85f,0.7f,1f)*AppConfig.Instance.dialogsMulty;
		tutorialBoxes.gameObject.GetComponent<BoxCollider> ().size = new Vector3(420f,160f,1f)*AppConfig.Instance.dialogsMulty;
		NGUITools.SetActive(tutorialBoxes.gameObject,true);
		if(preLevelPanel.tablet_mode){
			_pos = preLevelPanel.play_btn.transform.localPosition;
			_pos.z = -10f;
			tutorialBoxes.transform.localPosition = _pos;
		}else{
			_pos.y -= 20f*AppConfig.Instance.dialogsMulty;
			tutorialBoxes.transform.localPosition = _pos;
			tutorialBoxes.transform.localScale = new Vector3(1.05f,0.8f,1f)*AppConfig.Instance.dialogsMulty;
		}
		NGUITools.SetActive(arrow.gameObject,false);
		arrow.localPosition = new Vector3(_pos.x,_pos.y+90f*AppConfig.Instance.dialogsMulty,-10f);
		NGUITools.SetActive(arrow.gameObject,true);
		NGUITools.SetActive(textPanel.gameObject,false);
		yield return new WaitForSeconds(0.3f);
		tutorialBoxes.targetField = -1;
		tutorialBoxes.actionStep = "Tutorial54Step2Action";
		OnClickAction = "Tutorial5Step1HelpBox";
	}
	/// <summary>
	/// Same ending as Tutorial5Step2Action.
	/// </summary>
	void Tutorial54Step2Action()
	{
		preLevelPanel.Play(null);
		NGUITools.SetActive(this.gameObject,false);
	}
	#endregion
}
