/*
 * Runs single-step in-level tutorials: each one highlights one HUD control and, when the highlight
 * is clicked, performs that control's action for the player before hiding the panel. Every public
 * StartTutorialN coroutine works in the same order: it first disarms both click paths, waits, and
 * places and sizes the shared highlight circle, arrow and text panel around a target object. It
 * then arms them by writing action names into tutorialCircle.actionStep and into OnClickAction.
 * Those names are dispatched as strings: BoxClicked maps actionStep names to the private
 * TutorialNStep1Action methods, and OnClick maps OnClickAction to a punch animation on the circle.
 * All tutorials share the circle, arrow, text panel and both name fields, so each start overwrites
 * the layout and actions of the one before.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// NGUI sends OnClick to this component when its object's collider is clicked. BoxClicked is public
/// and takes an action name that is compared with the names the coroutines store in
/// tutorialCircle.actionStep.
/// </summary>
public class TutorialPanelManager : MonoBehaviour
{
    /// <summary>
    /// Its booster objects (wizard, goblin, dwarf, elf) and cure objects (cure_1, cure_2) are both
    /// the anchors the highlight is placed on and the targets whose actions run. Its tutorialMode
    /// flag is raised around each booster or cure call.
    /// </summary>
    public HUDGame hud;
    /// <summary>
    /// Gives access to the task info panel (task_cards_table, task_streak, task_time, ShowHint) and
    /// the level timer that tutorials 14, 40 and 50 use.
    /// </summary>
    public Game game;
    /// <summary>
    /// Anchor for tutorial 25 and the object whose AddJoker that tutorial calls.
    /// </summary>
    public JokerContainer joker;
    /// <summary>
    /// Pointer placed 100 units above the circle for the booster, cure and joker tutorials, or 100
    /// units to its right and turned -90 degrees for the task-info tutorials.
    /// </summary>
    public Transform arrow;
    /// <summary>
    /// Shows a localized title and description next to the circle; the task-info tutorials
    /// deactivate it instead.
    /// </summary>
    public TutorialTextPanelManager textPanel;
    public UISprite background;
    /// <summary>
    /// Shared highlight: every StartTutorial coroutine rewrites its position, scale, collider size,
    /// targetField and actionStep, so its state always belongs to the most recent tutorial started.
    /// </summary>
    public TutorialCircleManagerInLevel tutorialCircle;
    public TutorialBoxesManager tutorialBoxes;
    /// <summary>
    /// Scale the circle had before the latest punch. When a new punch interrupts a running one, the
    /// circle is first reset to this value, so rapid clicks do not leave it stuck at a mid-punch
    /// size.
    /// </summary>
    private Vector3 scaleBeforePunch;
    /// <summary>
    /// Name OnClick dispatches on. It is null until the first tutorial starts, which sends a click
    /// straight to the warning branch.
    /// </summary>
    private string OnClickAction;

    void Start()
    {
        // Fixes the panel's z at -48 when it starts; the tutorial pieces are placed at z -10 in
        // their own local space.
        transform.localPosition = new Vector3(0, 0, -48);
    }

    void OnClick()
    {
        // This call runs for every click before the switch, including "none" and names that are
        // not recognised.
        LevelModel.Instance.PauseLevel(false);
        // The case labels must match the strings the coroutines assign. Every coroutine arms
        // "Tutorial7Step1Help", so in practice the punch hint is the only help action reached
        // here.
        switch (OnClickAction)
        {
            case "none":
                break;
            case "close":
                // "close" deactivates this panel's GameObject.
                NGUITools.SetActive(gameObject, false);
                break;
            case "Tutorial7Step1Help":
                Tutorial7Step1Help();
                break;
            default:
                // A null OnClickAction also ends up here, because a C# switch on a null string
                // matches no case label.
                Debug.LogWarning("[TutorialPanelManager] [OnClick] action parse error! this.OnClickAction = " + OnClickAction);
                break;
        }
    }

    /// <summary>
    /// Only actionName decides what runs; its values are the same strings the coroutines write into
    /// tutorialCircle.actionStep. Each action method ends by deactivating the panel, so an action
    /// runs once per tutorial unless the tutorial is started again.
    /// </summary>
    public void BoxClicked(int targetField, string actionName, string targetType = "box")
    {
        // The level is unpaused before dispatch, the same way OnClick does it, whichever action
        // follows.
        LevelModel.Instance.PauseLevel(false);
        switch (actionName)
        {
            case "none":
                break;
            case "Tutorial7Step1Action":
                Tutorial7Step1Action();
                break;
            case "Tutorial15Step1Action":
                Tutorial15Step1Action();
                break;
            case "Tutorial17Step1Action":
                Tutorial17Step1Action();
                break;
            case "Tutorial22Step1Action":
                Tutorial22Step1Action();
                break;
            case "Tutorial19Step1Action":
                Tutorial19Step1Action();
                break;
            case "Tutorial28Step1Action":
                Tutorial28Step1Action();
                break;
            case "Tutorial47Step1Action":
                Tutorial47Step1Action();
                break;
            case "Tutorial58Step1Action":
                Tutorial58Step1Action();
                break;
            case "Tutorial67Step1Action":
                Tutorial67Step1Action();
                break;
            case "Tutorial262Step1Action":
                Tutorial262Step1Action();
                break;
            case "Tutorial25Step1Action":
                Tutorial25Step1Action();
                break;
            case "Tutorial14Step1Action":
                Tutorial14Step1Action();
                break;
            case "Tutorial40Step1Action":
                Tutorial40Step1Action();
                break;
            case "Tutorial50Step1Action":
                Tutorial50Step1Action();
                break;
            default:
                // Unknown names, and a null actionName, only log a warning; the panel stays
                // active.
                Debug.LogWarning("[TutorialPanelManager] [BoxClicked] action parse error! actionName = " + actionName);
                break;
        }
    }

    /// <summary>
    /// Highlights the wizard booster. The same two-wait layout sequence is repeated in every
    /// StartTutorial coroutine below.
    /// </summary>
    public IEnumerator StartTutorial7()
    {
        // Both click paths are reset to "none" first, so a click that arrives while the layout is
        // being rebuilt finds a no-op case and does nothing.
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        // Worked example with dialogsMulty 1, pixelSize 1, a 640-pixel-high screen and the wizard
        // at (500, 0): the offset gives (360, 60), the next line subtracts 320 for (360, -260),
        // the arrow ends at (360, -160) and the text panel at (560, -180).
        Vector3 position = hud.wizard.transform.localPosition + new Vector3(-140, 60, 0) * AppConfig.Instance.dialogsMulty;
        // Shifts the point down by half the screen height in UI units. The anchor is read in the
        // HUD's local space, which this shift aligns with the panel's.
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        // The visible scale and the collider size are both multiplied by dialogsMulty, so the
        // clickable 300 by 300 area grows and shrinks with the drawn circle.
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        // Actions are armed only after the second wait. From this point the circle holds the name
        // that BoxClicked maps to Tutorial7Step1Action, and a click on the panel itself plays the
        // punch hint.
        tutorialCircle.actionStep = "Tutorial7Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        // The text sits 200 units to the right of and 80 units above the circle; the cure and
        // joker tutorials put it 200 units to the left instead.
        textPanel.transform.localPosition = new Vector3(position.x + 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        // Title and description are looked up by key through TextUtil, so the shown text follows
        // the active language table.
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_change_open_card"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_change_open_card"));
    }

    /// <summary>
    /// Shared hint for every tutorial: it pulses the circle to draw attention back to the control
    /// the player should click.
    /// </summary>
    private void Tutorial7Step1Help()
    {
        iTween punch = tutorialCircle.gameObject.GetComponent<iTween>();
        // An iTween component still on the circle means an earlier punch is still running. It is
        // destroyed and the saved scale is restored, so the new punch starts from the resting size
        // rather than from a distorted one.
        if (punch != null)
        {
            Destroy(punch);
            tutorialCircle.transform.localScale = scaleBeforePunch;
        }
        // Saved after any restore, so it always holds the resting scale.
        scaleBeforePunch = tutorialCircle.transform.localScale;
        Hashtable settings = new Hashtable();
        // The punch amount is half the current scale. For the booster layout with dialogsMulty 1
        // the scale is (0.5, 0.5, 1), which gives an amount of (0.25, 0.25, 0.5) over 0.5 s in
        // local space.
        settings.Add("amount", tutorialCircle.transform.localScale * 0.5f);
        settings.Add("islocal", true);
        settings.Add("time", 0.5f);
        iTween.PunchScale(tutorialCircle.gameObject, settings);
    }

    /// <summary>
    /// Runs the wizard booster as if the player had pressed it. The null argument stands in for the
    /// usual sender.
    /// </summary>
    private void Tutorial7Step1Action()
    {
        // tutorialMode is true only while the synchronous booster call runs and is false again
        // before the panel hides.
        hud.tutorialMode = true;
        hud.BoosterWizard(null);
        hud.tutorialMode = false;
        // Deactivating the panel ends the tutorial; it has to be started again to reappear.
        NGUITools.SetActive(gameObject, false);
    }

	/// <summary>
	/// Same layout and timing as tutorial 7, anchored on the goblin booster; only the anchor, the
	/// action name and the text keys differ.
	/// </summary>
	public IEnumerator StartTutorial15()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = hud.goblin.transform.localPosition + new Vector3(-140, 60, 0) * AppConfig.Instance.dialogsMulty;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial15Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x + 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_show_x_cards"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_show_x_cards"));
    }

    /// <summary>
    /// Same pattern as Tutorial7Step1Action, but for the goblin booster.
    /// </summary>
    private void Tutorial15Step1Action()
    {
        hud.tutorialMode = true;
        hud.BoosterGoblin(null);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

	/// <summary>
	/// Same layout as tutorial 7, anchored on the dwarf booster.
	/// </summary>
	public IEnumerator StartTutorial17()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = hud.dwarf.transform.localPosition + new Vector3(-140, 60, 0) * AppConfig.Instance.dialogsMulty;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial17Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x + 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_strike_cards"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_strike_cards"));
    }

    /// <summary>
    /// Runs the dwarf booster inside the tutorialMode window, then hides the panel.
    /// </summary>
    private void Tutorial17Step1Action()
    {
        hud.tutorialMode = true;
        hud.BoosterDwarf(null);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

	/// <summary>
	/// Same layout as tutorial 7, anchored on the elf booster.
	/// </summary>
	public IEnumerator StartTutorial22()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = hud.elf.transform.localPosition + new Vector3(-140, 60, 0) * AppConfig.Instance.dialogsMulty;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial22Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x + 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_remove_selected_card"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_remove_selected_card"));
    }

    /// <summary>
    /// Runs the elf booster inside the tutorialMode window, then hides the panel.
    /// </summary>
    private void Tutorial22Step1Action()
    {
        hud.tutorialMode = true;
        hud.BoosterElf(null);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

	/// <summary>
	/// Highlights the first cure slot. Unlike the boosters, the fixed offset (334, 97) is added to
	/// cure_1's position and the text panel goes to the left. With dialogsMulty 1, pixelSize 1, a
	/// 640-pixel screen and cure_1 at (100, 200), the circle lands at (434, -23) and the text at
	/// (234, 57).
	/// </summary>
	public IEnumerator StartTutorial19()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(334, 97, 0) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial19Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_unravel_double_play_cards"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_unravel_double_play_cards"));
    }

    /// <summary>
    /// Builds a ClickSenderEvent that looks like a click on cure_1 carrying the cobweb-cure id, and
    /// passes it to CureAction inside the tutorialMode window.
    /// </summary>
    private void Tutorial19Step1Action()
    {
        hud.tutorialMode = true;
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id = AppConfig.BOOST_CURE_ALL_COBEWEB;
        clickSenderEvent.clicked_game_object = hud.cure_1;
        hud.CureAction(clickSenderEvent);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

	/// <summary>
	/// Same cure_1 layout as tutorial 19, with the frozen-cure texts.
	/// </summary>
	public IEnumerator StartTutorial28()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(334, 97, 0) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial28Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_frozen"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_frozen"));
    }

    /// <summary>
    /// Same as Tutorial19Step1Action but with the BOOST_CURE_ALL_FROZEN id.
    /// </summary>
    private void Tutorial28Step1Action()
    {
        hud.tutorialMode = true;
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id = AppConfig.BOOST_CURE_ALL_FROZEN;
        clickSenderEvent.clicked_game_object = hud.cure_1;
        hud.CureAction(clickSenderEvent);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Same cure_1 layout as tutorial 19, with the unlock-cards texts.
    /// </summary>
    public IEnumerator StartTutorial47()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(334, 97, 0) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial47Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_unlock_cards"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_unlock_cards"));
    }

    /// <summary>
    /// Sends CureAction the BOOST_CURE_ALL_WAX id, with cure_1 as the clicked object.
    /// </summary>
    private void Tutorial47Step1Action()
    {
        hud.tutorialMode = true;
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id = AppConfig.BOOST_CURE_ALL_WAX;
        clickSenderEvent.clicked_game_object = hud.cure_1;
        hud.CureAction(clickSenderEvent);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Same cure_1 layout as tutorial 19, with the sand-cure texts.
    /// </summary>
    public IEnumerator StartTutorial58()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(334, 97, 0) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial58Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_sand"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_sand"));
    }

    /// <summary>
    /// Sends the BOOST_CURE_ALL_SAND id; it logs its own name before acting.
    /// </summary>
    private void Tutorial58Step1Action()
    {
        Debug.Log("Tutorial58Step1Action");
        hud.tutorialMode = true;
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id = AppConfig.BOOST_CURE_ALL_SAND;
        clickSenderEvent.clicked_game_object = hud.cure_1;
        hud.CureAction(clickSenderEvent);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Same cure_1 layout as tutorial 19, with the infected-cure texts.
    /// </summary>
    public IEnumerator StartTutorial67()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(334, 97, 0) * AppConfig.Instance.dialogsMulty + hud.cure_1.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial67Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_infected"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_infected"));
    }

    /// <summary>
    /// Sends the BOOST_CURE_ALL_INFECTED id, with cure_1 as the clicked object.
    /// </summary>
    private void Tutorial67Step1Action()
    {
        hud.tutorialMode = true;
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id = AppConfig.BOOST_CURE_ALL_INFECTED;
        clickSenderEvent.clicked_game_object = hud.cure_1;
        hud.CureAction(clickSenderEvent);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Same layout as tutorial 19, but anchored on the second cure slot.
    /// </summary>
    public IEnumerator StartTutorial262()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(334, 97, 0) * AppConfig.Instance.dialogsMulty + hud.cure_2.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.5f, 0.5f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial262Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_cure_all_wood"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_cure_all_wood"));
    }

    /// <summary>
    /// The clicked object is cure_2, matching the slot the circle was drawn over.
    /// </summary>
    private void Tutorial262Step1Action()
    {
        hud.tutorialMode = true;
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id = AppConfig.BOOST_CURE_ALL_WOOD;
        clickSenderEvent.clicked_game_object = hud.cure_2;
        hud.CureAction(clickSenderEvent);
        hud.tutorialMode = false;
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Highlights the joker container with a smaller circle (scale 0.3, collider 200) placed 49
    /// units above it, and the text to the left.
    /// </summary>
    public IEnumerator StartTutorial25()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = joker.transform.localPosition + new Vector3(0, 49, 0) * AppConfig.Instance.dialogsMulty;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.3f, 0.3f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200, 200, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial25Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x, position.y + 100 * AppConfig.Instance.dialogsMulty, -10);
        NGUITools.SetActive(arrow.gameObject, true);
        textPanel.transform.localPosition = new Vector3(position.x - 200 * AppConfig.Instance.dialogsMulty, position.y + 80 * AppConfig.Instance.dialogsMulty, -10);
        textPanel.SetTitle(TextUtil.Instance.GetText("booster_extra_joker"));
        textPanel.SetDescription(TextUtil.Instance.GetText("info_extra_joker"));
    }

    /// <summary>
    /// Calls the joker container directly, without raising hud.tutorialMode, then hides the panel.
    /// </summary>
    private void Tutorial25Step1Action()
    {
        joker.AddJoker();
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Highlights the task cards entry of the task info panel. The text panel is hidden and the
    /// arrow points in from the right.
    /// </summary>
    public IEnumerator StartTutorial14()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        // The two fixed offsets add up to (40, -160) times dialogsMulty.
        Vector3 position = new Vector3(40, -40, 0) * AppConfig.Instance.dialogsMulty + new Vector3(0, -120, 0) * AppConfig.Instance.dialogsMulty + game._task_info_cs.task_cards_table.transform.localPosition;
        // These lines move the point from a top-left-based position into the panel's centred
        // space. With dialogsMulty 1, pixelSize 1, a 960 by 640 screen and the table at (100,
        // -50): adding the offsets gives (140, -210), x becomes -340 and y becomes 117.
        position.x += -Screen.width * AppConfig.Instance.pixelSize * 0.5f;
        position.y += (Screen.height * 0.5f * AppConfig.Instance.pixelSize + 7 * AppConfig.Instance.dialogsMulty);
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200, 200, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial14Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        // The arrow sits 100 units to the right of the circle, and the -90 degree turn about z
        // points it at the circle.
        arrow.localPosition = new Vector3(position.x + 100 * AppConfig.Instance.dialogsMulty, position.y, -10);
        arrow.localRotation = Quaternion.Euler(0, 0, -90);
        NGUITools.SetActive(arrow.gameObject, true);
        // This group shows no title or description; the text panel stays inactive until another
        // tutorial moves it.
        NGUITools.SetActive(textPanel.gameObject, false);
    }

    /// <summary>
    /// Asks the task info panel for a hint with id_int 3, using this panel as the clicked object,
    /// then hides the panel. hud.tutorialMode is not touched.
    /// </summary>
    private void Tutorial14Step1Action()
    {
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id_int = 3;
        clickSenderEvent.clicked_game_object = gameObject;
        game._task_info_cs.ShowHint(clickSenderEvent);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Same layout as tutorial 14, anchored on the task streak entry.
    /// </summary>
    public IEnumerator StartTutorial40()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(40, -40, 0) * AppConfig.Instance.dialogsMulty + new Vector3(0, -120, 0) * AppConfig.Instance.dialogsMulty + game._task_info_cs.task_streak.transform.localPosition;
        position.x += -Screen.width * AppConfig.Instance.pixelSize * 0.5f;
        position.y += (Screen.height * 0.5f * AppConfig.Instance.pixelSize + 7 * AppConfig.Instance.dialogsMulty);
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200, 200, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial40Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x + 100 * AppConfig.Instance.dialogsMulty, position.y, -10);
        arrow.localRotation = Quaternion.Euler(0, 0, -90);
        NGUITools.SetActive(arrow.gameObject, true);
        NGUITools.SetActive(textPanel.gameObject, false);
    }

    /// <summary>
    /// Same as Tutorial14Step1Action, but with id_int 4.
    /// </summary>
    private void Tutorial40Step1Action()
    {
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id_int = 4;
        clickSenderEvent.clicked_game_object = gameObject;
        game._task_info_cs.ShowHint(clickSenderEvent);
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Same layout as tutorial 14 on the task time entry. It also outlines the level timer and
    /// pauses it.
    /// </summary>
    public IEnumerator StartTutorial50()
    {
        OnClickAction = "none";
        tutorialCircle.actionStep = "none";
        yield return new WaitForSeconds(0.1f);
        Vector3 position = new Vector3(40, -40, 0) * AppConfig.Instance.dialogsMulty + new Vector3(0, -120, 0) * AppConfig.Instance.dialogsMulty + game._task_info_cs.task_time.transform.localPosition;
        position.x += -Screen.width * AppConfig.Instance.pixelSize * 0.5f;
        position.y += (Screen.height * 0.5f * AppConfig.Instance.pixelSize + 7 * AppConfig.Instance.dialogsMulty);
        position.z = -10;
        tutorialCircle.transform.localPosition = position;
        tutorialCircle.transform.localScale = new Vector3(0.45f, 0.45f, 1) * AppConfig.Instance.dialogsMulty;
        tutorialCircle.gameObject.GetComponent<BoxCollider>().size = new Vector3(200, 200, 1) * AppConfig.Instance.dialogsMulty;
        NGUITools.SetActive(tutorialCircle.gameObject, true);
        yield return new WaitForSeconds(0.1f);
        tutorialCircle.targetField = -1;
        tutorialCircle.actionStep = "Tutorial50Step1Action";
        OnClickAction = "Tutorial7Step1Help";
        arrow.localPosition = new Vector3(position.x + 100 * AppConfig.Instance.dialogsMulty, position.y, -10);
        arrow.localRotation = Quaternion.Euler(0, 0, -90);
        NGUITools.SetActive(arrow.gameObject, true);
        NGUITools.SetActive(textPanel.gameObject, false);
        // position is reused for a second highlight, 49 units above the level timer.
        position = new Vector3(0, 49, 0) * AppConfig.Instance.dialogsMulty + game._level_time_cs.transform.localPosition;
        position.y -= Screen.height * 0.5f * AppConfig.Instance.pixelSize;
        position.z = -10;
        // A copy of the circle, parented to this panel, so it is hidden along with the panel when
        // the tutorial action deactivates it.
        GameObject timeCircle = (GameObject)GameObject.Instantiate(tutorialCircle.gameObject);
        timeCircle.transform.parent = transform;
        timeCircle.transform.localPosition = position;
        // The uneven x and y scale stretches the copy into a wide oval around the timer.
        timeCircle.transform.localScale = new Vector3(0.65f, 0.35f, 1) * AppConfig.Instance.dialogsMulty;
        // The copy's collider is off, so only the original circle takes the tutorial click.
        timeCircle.GetComponent<BoxCollider>().enabled = false;
        // The timer is paused 1.1 s after the action is armed and keeps running until then.
        yield return new WaitForSeconds(1.1f);
        game._level_time_cs.Pause();
    }

    /// <summary>
    /// Shows the hint with id_int 2 and resumes the level timer that StartTutorial50 paused, then
    /// hides the panel together with the timer outline.
    /// </summary>
    private void Tutorial50Step1Action()
    {
        ClickSenderEvent clickSenderEvent = new ClickSenderEvent();
        clickSenderEvent.id_int = 2;
        clickSenderEvent.clicked_game_object = gameObject;
        game._task_info_cs.ShowHint(clickSenderEvent);
        game._level_time_cs.Resume();
        NGUITools.SetActive(gameObject, false);
    }
}
