/*
 * A tutorial popup explains one card effect and shows it in a looping animation on a demo card.
 * After one frame, InitImages looks up the tutorial id for the current level in
 * AppConfig.TUTORIALS. If the level has an entry, it fills the texts, wires the close and play
 * buttons to CloseMe, and on level 1 starts a bouncing arrow. ShowIE slides the popup in, creates
 * the card and applies the effect through InfectCard, then keeps removing and restoring the effect
 * with CureCard and InfectCard. CloseMe opens "task_panel" and hides the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject play_btn;

	//one
	public GameObject tut_1_txt_go;
	//two
	public GameObject tut_2_txt_go;
	//three
	public GameObject tut_3_txt_go;
	//four
	public GameObject arrow_go;
	//five
	public GameObject cardContainer;
	public GameObject cardPrefab;

	private PopUpsControllerGame _pop_ups_controller;

	private string _imageURL;
	private UITexture ui_texture;
	
	private int _img_counter = 0;

	/// <summary>
	/// 0 means no tutorial was found for the level, and then InfectCard and CureCard do nothing;
	/// ids 1 to 7 each pick one effect.
	/// </summary>
	private int _tut_id = 0;
	private float _move;
    /// <summary>
    /// Wood layers left on the demo card in tutorial 6; it counts down from 4 to 1 and is then
    /// reset to 4.
    /// </summary>
    private int woodCardPieces = 4;
	
	void Awake () {
		StartCoroutine(InitImages());
	}
	
	void Show()
	{
		StartCoroutine(ShowIE());
	}
	
	IEnumerator ShowIE()
	{
		// Starts half a screen width to the right and slides to the centre over 0.3 s.
		transform.localPosition = new Vector3(Screen.width*0.5f*AppConfig.Instance.pixelSize, 10f*AppConfig.Instance.dialogsMulty, -20);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 10f*AppConfig.Instance.dialogsMulty, -20));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
		
		// The scale compounds, so each Show doubles the container again.
		cardContainer.transform.localScale *= 2;

		GameObject card_go = NGUITools.AddChild(this.cardContainer, this.cardPrefab);
		
		card_go.transform.localPosition = new Vector3(0, 0 ,0);
		card_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
		
		Card card = card_go.GetComponent<Card>();
		card.killed = false;
		card.iks = 0;
		card.igrek = 0;
		card.card_front_pf.depth = -10;
		card.AddCardFace("color_karo");
		card.ShowFace(false, true);
		card.Activate();


		// Applies the effect once; for tutorial 1 this goal marking is the whole demo, since the
		// loops below need an id above 1.
		InfectCard(card);
		
		if(!card.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(card.gameObject, true);
		}

        if (_tut_id > 1)
        {
            if (_tut_id == 6)
            {
                // Removes one wood piece per second, with CureWood receiving 4, 3, 2 and 1, then
                // after 4 s adds all four back. This loop never exits, so the loop below runs only
                // for ids 2 to 5 and 7; both loops end when the object is deactivated, because
                // Unity stops its coroutines then.
                while (true)
                {

                    yield return new WaitForSeconds(2f);

                    while (woodCardPieces > 0)
                    {
                        CureCard(card);
                        yield return new WaitForSeconds(1f);
                        woodCardPieces--;

                    }
                    yield return new WaitForSeconds(4f);
                    woodCardPieces = 4;
                    card.AddWood(1);
                    card.AddWood(2);
                    card.AddWood(3);
                    card.AddWood(4);

                }
            }

            while (true)
            {
                // A 7-second cycle: the card is cured after 2 s and reinfected 5 s later.
                yield return new WaitForSeconds(2f);
                
                CureCard(card);

                yield return new WaitForSeconds(5f);

                InfectCard(card);
            }
        }

    }

    void CureCard(Card temp_card)
    {
        if (_tut_id == 2)
        {
            temp_card.CureWax();
        }

        if (_tut_id == 3)
        {
            temp_card.CureSand();
        }

        if (_tut_id == 4)
        {
            temp_card.CureCobweb();
        }

        if (_tut_id == 5)
        {
            temp_card.CureIce("all", true);
        }

        if (_tut_id == 6)
        {
            temp_card.CureWood(woodCardPieces);
        }

		if (_tut_id == 7)
		{
			temp_card.CureInfected();
		}
    }

    void InfectCard(Card temp_card)
    {
        if (_tut_id == 1)
        {
            temp_card.turnGoal(true);
        }

        if (_tut_id == 2)
        {
            temp_card.TurnWax(true);
        }

        if (_tut_id == 3)
        {
            temp_card.TurnSand(true);
        }

        if (_tut_id == 4)
        {
            temp_card.TurnCobweb(true);
        }

        if (_tut_id == 5)
        {
           temp_card.TurnIce(true);
        }

        if (_tut_id == 6)
        {
            temp_card.TurnWood(woodCardPieces,true);
        }

		if (_tut_id == 7)
		{
			temp_card.TurnInfected(true);
		}

    }

    IEnumerator InitImages () {
		
		yield return new WaitForEndOfFrame();
		
		// Only this branch assigns the controller, so CloseMe depends on the level having a
		// tutorial entry.
		if(AppConfig.Instance.TUTORIALS.ContainsKey(LevelModel.Instance.current_level))
		{
			_tut_id = AppConfig.Instance.TUTORIALS[LevelModel.Instance.current_level];
			
			_pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
			
			UILabel lbl = label_txt.GetComponent<UILabel>();
			lbl.text = TextUtil.Instance.GetText("label_tut_"+_tut_id);
			
			lbl = tut_1_txt_go.GetComponent<UILabel>();
			lbl.text = TextUtil.Instance.GetText("tut_"+_tut_id+"_1");
			
			lbl = tut_2_txt_go.GetComponent<UILabel>();
			lbl.text = TextUtil.Instance.GetText("tut_"+_tut_id+"_2");
			
			lbl = tut_3_txt_go.GetComponent<UILabel>();
			lbl.text = TextUtil.Instance.GetText("tut_"+_tut_id+"_3");
			
			ClickSender cs = close_btn.GetComponent<ClickSender>();
			cs.MouseClick += CloseMe;
			
			cs = play_btn.GetComponent<ClickSender>();
			cs.SetLabel(TextUtil.Instance.GetText("btn_play"), "");
			cs.MouseClick += CloseMe;
			
	
			
			if(LevelModel.Instance.current_level == 1)
			{
				// Only level 1 shows the arrow: it is enlarged, shifted 50 scaled units right,
				// then tweened 20 units left to begin the bounce.
				arrow_go.transform.localScale *= 1.3f;

				_move = -20f*AppConfig.Instance.dialogsMulty;


                Vector3 arrowPos = arrow_go.transform.localPosition;

                arrowPos.x += 50f * AppConfig.Instance.dialogsMulty;
                
                arrow_go.transform.localPosition = arrowPos;
                arrowPos.x = arrowPos.x + _move;
				
				TweenPosition tw = TweenPosition.Begin(arrow_go, 1f, arrowPos);
				
				tw.onFinished += Move;
			} else {
				NGUITools.SetActive(arrow_go, false);
			}
		}
	}


	void Move(UITweener ui_tweener)
	{
		if(ui_tweener != null)
		{
			// The handler is removed before the new tween adds it again, so it is not attached
			// twice if Begin returns the same tweener.
			ui_tweener.onFinished -= Move;
			
			// Flipping the step makes the arrow bounce between two x positions 20 scaled units
			// apart, taking one second each way.
			_move = -1*_move;
			
			Vector3 arrowPos = arrow_go.transform.localPosition;
			arrowPos.x = arrowPos.x + _move;
			
			TweenPosition tw = TweenPosition.Begin(arrow_go, 1f, arrowPos);
			
			tw.onFinished += Move;
		}
	}

	void CloseMe(ClickSenderEvent cse = null)
	{
		
		
		// Opens the task panel before hiding itself, so the task list follows the tutorial.
		_pop_ups_controller.ShowPanel ("task_panel");
		
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		
		NGUITools.SetActive(gameObject, false);
	}
}
