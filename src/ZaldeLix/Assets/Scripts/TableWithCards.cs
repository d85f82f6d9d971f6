/*
 * Builds and runs a table of cards held by a TableCardsContainer, then applies the various cure
 * effects and card tricks to it. BuildMe (blitz) or BuildMePuzzle lays out cards from face strings
 * and routes each card's click into the CardSelected event. ShowCardsAnimation then deals the
 * cards and, once dealing ends, starts the level's tutorial and unpauses the level. Each cure
 * (wax, infected moss, sand, ice, wood, cobweb) spawns NGUI animation containers whose
 * tween-finished callbacks start a second animation or apply the cure, while keeping the
 * container's per-state index lists and this class's counters in step. Most methods use _tcc_cs,
 * _hud_game and _pop_ups_controller, so they must run only after a build coroutine has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Table component whose public prefab and object fields are set in the Inspector; prefabs are
/// instantiated under this object with NGUITools.AddChild for each cure or reveal animation.
/// </summary>
public class TableWithCards : MonoBehaviour {

	/// <summary>
	/// The *_pf and *_cont_pf fields are animation templates. hud_game must carry a HUDGame
	/// component, because both build coroutines read HUDGame and its pop-up controller from it.
	/// </summary>
	public GameObject table_cards_container, card_cont_pf, cure_wax_anim_cont_pf, cure_infected_cont_pf,
		cure_infected_anim_cont_pf, cure_sand_cont_pf, cure_sand_anim_cont_pf, cure_ice_cont_pf,
		cure_ice_anim_cont_pf, show_cards_anim_pf, show_cards_pf, cure_wood_pf, i_b_controller_go,
		hud_game;
	
	public delegate void SendEvent(Card this_card);
	/// <summary>
	/// Backing delegate for CardSelected; SelectedCard invokes it only when at least one handler is
	/// attached.
	/// </summary>
	private SendEvent _card_selected = null;
	public event SendEvent CardSelected {
		add { _card_selected += value; }
		remove { _card_selected -= value; }
	}

	/// <summary>
	/// min_depth is passed to the container at build time, one higher in blitz and unchanged in
	/// puzzle. max_depth is copied back after cards are added and is used as the sprite depth of
	/// cure animations.
	/// </summary>
	public int min_depth = 0, max_depth;
	
	/// <summary>
	/// Set by BuildMe at once, and by BuildMePuzzleDel only after its delay; MatchingCards is the
	/// only method here that checks it for null.
	/// </summary>
	[HideInInspector] public TableCardsContainer _tcc_cs;

	/// <summary>
	/// Overwritten with faces.Length at build, so GetCard(i) is called for each index
	/// 0..faces.Length-1.
	/// </summary>
	private int _cards_quantity = 5;
	
	private List<CardProperties> _cards_properties;

	private bool _start_animation_finished = false;
	
	/// <summary>
	/// Seeded from the container's list counts in the puzzle build, then decremented or zeroed by
	/// the cure methods and the Active_* setters.
	/// </summary>
	private int _active_cobweb_cards_quantity,//нітритирующей паутины
		_active_ice_cards_quantity,//заморожиних
		_active_infected_cards_quantity,//плесени
		_active_sand_cards_quantity,//песка
		_active_wax_cards_quantity;//воска
	
	private HUDGame _hud_game;

	[HideInInspector]
	public PopUpsControllerGame _pop_ups_controller;
	
	void Start(){
		// The size check runs in a coroutine so it reads Screen dimensions after the first frame
		// has rendered.
		StartCoroutine(InitSize());
	}
	
	IEnumerator InitSize(){
		yield return new WaitForEndOfFrame();
		// Aspect ratios at or below 1.4 shrink the table by 5%: 1024x768 gives 1.33 and is scaled,
		// while 1920x1080 gives 1.78 and is left alone.
		if((float)Screen.width / Screen.height <= 1.4f){
			transform.localScale *= 0.95f;
		}
	}

	public void BuildMe(string[] faces){
		_tcc_cs = table_cards_container.GetComponent<TableCardsContainer>();
		// The rest of the blitz build runs after a 0.1 s delay, so ShowCardsAnimation and the cure
		// methods should not be called before it finishes.
		StartCoroutine(BuildMeDel(faces));
	}
	
	IEnumerator BuildMeDel(string[] faces){
		yield return new WaitForSeconds(0.1f);
		_start_animation_finished = false;
		_cards_quantity = faces.Length;
		
		// Cards are placed one depth above the table's own depth.
		_tcc_cs.min_depth = this.min_depth + 1;
		_tcc_cs.AddCardsBlitz(faces, card_cont_pf);
		for(int i = 0; i < _cards_quantity; ++i){
			Card card = _tcc_cs.GetCard(i);
			card.table = this;
			// Each card's click is forwarded through SelectedCard to CardSelected subscribers.
			card.MouseClick += SelectedCard;
		}
		// Read only after AddCardsBlitz, because the container works out its max depth while
		// adding cards.
		max_depth = _tcc_cs.max_depth;
		_hud_game = hud_game.GetComponent<HUDGame>();
		_pop_ups_controller = _hud_game.pop_ups_controller.GetComponent<PopUpsControllerGame>();
	}

	public void BuildMePuzzle(string[] faces, TaskInfo task_info, bool wild_cards_on){
		StartCoroutine(BuildMePuzzleDel(faces, task_info, wild_cards_on));
	}
	
	/// <summary>
	/// Puzzle build: the layout comes from the current level's card data in LevelModel, with faces
	/// supplying the values and wild_cards_on passed through. _cure_center_x is reset here before
	/// any cure can use it.
	/// </summary>
	IEnumerator BuildMePuzzleDel(string[] faces, TaskInfo task_info, bool wild_cards_on){
		yield return new WaitForSeconds(.07f);
		_start_animation_finished = false;
		_cure_center_x = 0;
		_cards_quantity = faces.Length;
		_tcc_cs = table_cards_container.GetComponent<TableCardsContainer>();
		_tcc_cs.min_depth = this.min_depth;
		_tcc_cs.task_info = task_info;

		_tcc_cs.AddCards(LevelModel.Instance.level.cards, faces, card_cont_pf, wild_cards_on);
		for(int i = 0; i < _cards_quantity; ++i){
			Card card = _tcc_cs.GetCard(i);
			card.table = this;
			card.MouseClick += SelectedCard;
		}
		_hud_game = hud_game.GetComponent<HUDGame>();
		// The HUD receives the starting count of every special card type, wood included, so it can
		// set up its cure boosts.
		_hud_game.SetCures(_tcc_cs.cobweb_cards.Count, _tcc_cs.ice_cards.Count, _tcc_cs.infected_cards.Count, _tcc_cs.sand_cards.Count, _tcc_cs.wax_cards.Count, _tcc_cs.wood_cards.Count);
		
		_pop_ups_controller = _hud_game.pop_ups_controller.GetComponent<PopUpsControllerGame>();
		
		_active_cobweb_cards_quantity = _tcc_cs.cobweb_cards.Count;
		_active_ice_cards_quantity = _tcc_cs.ice_cards.Count;
		_active_infected_cards_quantity = _tcc_cs.infected_cards.Count;
		_active_sand_cards_quantity = _tcc_cs.sand_cards.Count;
		_active_wax_cards_quantity = _tcc_cs.wax_cards.Count;
		
		// Copied after AddCards, for the same reason as in the blitz build.
		max_depth = _tcc_cs.max_depth;
	}
	
	/// <summary>
	/// Pauses the level, then staggers each card's start animation. The step is (table duration −
	/// single-card duration) / card count. Example: 2 s table, 0.5 s single card, 6 cards gives a
	/// 0.25 s step; the last card (i = 5) starts at 1.25 s, and OnAnimFinished fires at 0.5 + 1.25
	/// = 1.75 s.
	/// </summary>
	public IEnumerator ShowCardsAnimation(){
		LevelModel.Instance.PauseLevel(true);
		yield return new WaitForSeconds(0.1f);
		float invoke_delay = AppConfig.Instance.Start_single_card_animation_duration;
		// When dealing has already finished, no card is animated and OnAnimFinished fires after
		// only the single-card duration.
		if(!_start_animation_finished){
			float anim_time_one = (AppConfig.Instance.Start_table_animation_duration - AppConfig.Instance.Start_single_card_animation_duration) / (float)_tcc_cs.CardsQuantity();
			for(int i = 0; i < _cards_quantity; ++i){
				// Only the last card gets true, and it never triggers a deal sound. Among the
				// other cards, every third index (0, 3, 6, ...) plays one.
				if(i == _cards_quantity - 1){
					_tcc_cs.GetCard(i).StartAnimation(anim_time_one * i, true);
					invoke_delay += anim_time_one * i;
				}else{
					_tcc_cs.GetCard(i).StartAnimation(anim_time_one * i, false);
					if(i % 3 == 0){
						Invoke("PlayDealSound", (anim_time_one * i));
					}
				}
			}
		}
		// Invoke looks up methods by string name, so renaming OnAnimFinished or PlayDealSound
		// breaks this without a compile error.
		Invoke("OnAnimFinished", invoke_delay);
	}

	/// <summary>
	/// Marks dealing as done. Blitz schedules the blitz tutorial 3 s later; other modes highlight
	/// cards that already match. Both then start the level tutorial, which is also what lifts the
	/// pause set in ShowCardsAnimation.
	/// </summary>
	void OnAnimFinished(){
		_start_animation_finished = true;
		if(LevelModel.Instance.level.mode == "blitz"){
			StartCoroutine(WaitForAllCards());
			if(CheckTimeLine()){
			}
		}else{
			_hud_game.game.HighlightMatchedCards();
		}
		StartCoroutine(WaitForTutorial());
		_hud_game.game.CheckHightLights();
	}

	/// <summary>
	/// After 1 s, opens the tutorial panel for specific level numbers. The tutorial method numbers
	/// do not equal the level numbers (level 13 runs StartTutorial15, level 20 runs
	/// StartTutorial47). Levels 14, 40 and 50 hand the panel the game object instead of the HUD.
	/// </summary>
	private IEnumerator WaitForTutorial(){
		yield return new WaitForSeconds(1f);
		if(LevelModel.Instance.level.number == 7){
			// The panel is activated through _hud_game._pop_ups_controller_cs, but the tutorial
			// coroutine is started through this class's _pop_ups_controller.
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial7());
		}
		if(LevelModel.Instance.level.number == 13){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial15());
		}
		if(LevelModel.Instance.level.number == 15){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial17());
		}
		if(LevelModel.Instance.level.number == 21){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial22());
		}
		if(LevelModel.Instance.level.number == 46){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial19());
		}
		if(LevelModel.Instance.level.number == 57){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial28());
		}
		if(LevelModel.Instance.level.number == 20){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial47());
		}
		if(LevelModel.Instance.level.number == 29){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial58());
		}
		if(LevelModel.Instance.level.number == 79){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial67());
		}
		if(LevelModel.Instance.level.number == 69){
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.hud = _hud_game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial262());
		}
		if (LevelModel.Instance.level.number == 14)
		{
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.game = _hud_game.game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial14());
		}
		if (LevelModel.Instance.level.number == 40)
		{
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.game = _hud_game.game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial40());
		}
		if (LevelModel.Instance.level.number == 50)
		{
			NGUITools.SetActive(_hud_game._pop_ups_controller_cs.tutorialPanel.gameObject, true);
			_hud_game._pop_ups_controller_cs.tutorialPanel.game = _hud_game.game;
			StartCoroutine(_pop_ups_controller.tutorialPanel.StartTutorial50());
		}
		
		// The level stays paused for 0.2 s more, whatever the level number, and is then resumed.
		yield return new WaitForSeconds(0.2f);
		
		LevelModel.Instance.PauseLevel(false);
	}
	
	/// <summary>
	/// Blitz only: starts the blitz tutorial 3 s after dealing finishes.
	/// </summary>
	private IEnumerator WaitForAllCards(){
		yield return new WaitForSeconds(3);
		_hud_game.game.Tut_Blitz();
	}

	/// <summary>
	/// Called by name through Invoke from ShowCardsAnimation; plays nothing when the pop-up
	/// controller has no audio source.
	/// </summary>
	private void PlayDealSound(){
		if(_pop_ups_controller.Audio_Source != null){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("deal-cards-one"));
		}
	}

	void SelectedCard(Card selected_card){
		if(_card_selected != null){
			_card_selected(selected_card);
		}
	}
	
	/// <summary>
	/// card_id is the container index used by GetCard.
	/// </summary>
	public void UncoverNextCard(int card_id){
		Card c = _tcc_cs.GetCard(card_id);
		c.UncoverCard();
	}

	public void AddCoveringCard(int card_id){
		Card c = _tcc_cs.GetCard(card_id);
		// Card.AddCoveringCard returns the number of cards now on top of it; if that is positive,
		// the face is turned down without the alternate flag.
		int over_cards = c.AddCoveringCard();
		if(over_cards > 0){
			c.ShowFace(false, false);
		}
	}
	
	public void ReinitCard(GameObject cardgo){
	}
	
	/// <summary>
	/// Deactivates the card object, waits two end-of-frame points, then reactivates it.
	/// </summary>
	IEnumerator ReinitCardDo(GameObject cardgo){
		NGUITools.SetActive(cardgo, false);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(cardgo, true);
	}

	public bool CheckGameOver(){
		return _tcc_cs.CheckGameOver();
	}

	public int GetWaxCardsCount(){
		Debug.Log("_tcc_cs.wax_cards.Count = " + _tcc_cs.wax_cards.Count);
		return _tcc_cs.wax_cards.Count;
	}

	/// <summary>
	/// Cures one waxed card: the live (not killed) entry of wax_cards with the greatest depth.
	/// Scanning runs from the end, and a tie does not replace the pick. Example: wax_cards [4, 9,
	/// 12] with depths 3, 5, 5 picks card 12. Returns 0 and changes nothing when no live entry
	/// exists; otherwise returns the remaining list count, killed entries included.
	/// </summary>
	public int CureWax(){
		List<int> wax_indices = new List<int>();
		Card c = null;
		int top_depth = -1, array_index = -1;
		for(int i = _tcc_cs.wax_cards.Count - 1; i >= 0 ; --i){
			c = _tcc_cs.GetCard(_tcc_cs.wax_cards[i]);
			if(!c.killed){
				// Stores the position in wax_cards, not the card id; array_index points into
				// wax_indices.
				wax_indices.Add(i);//index in list
				if(c.depth > top_depth){
					top_depth = c.depth;
					array_index = wax_indices.Count - 1;
				}
			}
		}
		if(array_index == -1){
			return 0;
		}
		c = _tcc_cs.GetCard(_tcc_cs.wax_cards[wax_indices[array_index]]);
		// The entry is removed at once, while the card itself is cured only when the drop tween
		// finishes in OnFinishedCureWax.
		_tcc_cs.wax_cards.RemoveRange(wax_indices[array_index], 1);
		GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_wax_anim_cont_pf);
		anim_cont.transform.localScale *= 1.5f;
		WaxCureAnim anim_cont_cs = anim_cont.GetComponent<WaxCureAnim>();
		anim_cont_cs.card_to_cure = c;
		UISprite wax_sprite = anim_cont.GetComponent<WaxCureAnim>().anim.GetComponent<UISprite>();
		wax_sprite.depth = _tcc_cs.max_depth;
		TweenPosition tp = anim_cont.GetComponent<TweenPosition>();
		if(tp != null){
			tp.duration = 0.5f;
			tp.method = UITweener.Method.EaseIn;
			// The wax drops from y = 350 × dialogsMulty at the card's x to an offset of (−100,
			// −100) × dialogsMulty from the card's position.
			tp.from = new Vector3(c.iks, 350f * AppConfig.Instance.dialogsMulty, -1f);
			tp.to = new Vector3(c.iks - 100f * AppConfig.Instance.dialogsMulty, c.igrek - 100f * AppConfig.Instance.dialogsMulty, -1f);
			tp.onFinished += this.OnFinishedCureWax;
			tp.Reset();
			tp.enabled = true;
		} else{
			OnFinishedCureWax(null);
		}
		// Once no wax entries remain, wax-cure mode is switched off on every card.
		if(_tcc_cs.wax_cards.Count < 1){
			for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
				c = _tcc_cs.GetCard(i);
				c.TurnWaxCure(false);
			}
		}
		return _tcc_cs.wax_cards.Count;
	}
	
	/// <summary>
	/// Detaches itself from the tween, then cures the card stored on the WaxCureAnim and plays the
	/// wax sound. Any exception is reported to stats and swallowed, so the counter is still
	/// decremented; the setter turns off the HUD boost when the list is empty. A null tween does
	/// nothing.
	/// </summary>
	virtual public void OnFinishedCureWax(UITweener tween){
		if(tween != null){
			tween.onFinished -= this.OnFinishedCureWax;
			Card c = tween.gameObject.GetComponent<WaxCureAnim>().card_to_cure;
			try{
				c.CureWax();
				if(_pop_ups_controller.Audio_Source != null){
					_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wax-cure"));
				}
			}
			catch(Exception ex){
				AppModel.Instance.SendStats_error("TableWithCards", "[TableWithCards] [OnFinishedCureWax] c.CureWax() error [" + ex.Message + "]");
			}
			Active_wax_cards_quantity -= 1;
		}
	}
	
	//INFECTED MOSS CARDS CURE //////////////////////
	public int GetInfectedCardsCount(){
		Debug.Log("_tcc_cs.infected_cards.Count = " + _tcc_cs.infected_cards.Count);
		return _tcc_cs.infected_cards.Count;
	}
	
	/// <summary>
	/// Collects every live infected card, empties infected_cards, and hands all of them to a single
	/// full-table animation at double scale.
	/// </summary>
	public void CureAllInfected(){
		List<Card> infected_array = new List<Card>();
		Card c = null;
		for(int i = _tcc_cs.infected_cards.Count - 1; i >= 0 ; --i){
			c = _tcc_cs.GetCard(_tcc_cs.infected_cards[i]);
			if(!c.killed){
				infected_array.Add(c);
			}
		}
		_tcc_cs.infected_cards = new List<int>();
		GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_infected_anim_cont_pf);
		anim_cont.transform.localScale *= 2f;
		InfectedCureAnim anim_cont_cs = anim_cont.GetComponent<InfectedCureAnim>();
		anim_cont_cs.infected_cards = infected_array;
		
		// The negated table position places the sprite at the origin of the table's parent.
		anim_cont_cs.sprite.transform.localPosition = new Vector3(-this.gameObject.transform.localPosition.x, -this.gameObject.transform.localPosition.y, -10f);
		anim_cont_cs.sprite.depth = _tcc_cs.max_depth;
		// infected_cards was just replaced with an empty list, so the setter turns off the HUD
		// boost and the loop below always runs.
		Active_infected_cards_quantity = 0;
		if(_tcc_cs.infected_cards.Count < 1){
			for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
				Card c1 = _tcc_cs.GetCard(i);
				c1.TurnInfectedCure(false);
			}
		}
	}
	
	/// <summary>
	/// Cures one infected card. infected_indices is filled from the end of infected_cards, so
	/// infected_indices[0] is the last live entry. The method expects at least one live entry. With
	/// a clicked card, a cure sprite flies from it to the target; with null, the moss animation
	/// plays on the target at once and the counter is zeroed.
	/// </summary>
	public int CureInfected(Card clicked_card){
		List<int> infected_indices = new List<int>();
		Card c = null;
		for(int i = _tcc_cs.infected_cards.Count - 1; i >= 0 ; --i){
			c = _tcc_cs.GetCard(_tcc_cs.infected_cards[i]);
			if(!c.killed){
				infected_indices.Add(i);
			}
		}
		c = _tcc_cs.GetCard(_tcc_cs.infected_cards[infected_indices[0]]);
		_tcc_cs.infected_cards.RemoveRange(infected_indices[0], 1);
		if(clicked_card != null){
			GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_infected_cont_pf);
			InfectedCure infected_cure = anim_cont.GetComponent<InfectedCure>();
			infected_cure.card_to_cure = c;
			UISprite cure_sprite = infected_cure.infected_cure_pf.GetComponent<UISprite>();
			cure_sprite.depth = _tcc_cs.max_depth;
			TweenPosition tp = anim_cont.GetComponent<TweenPosition>();
			if(tp != null){
				tp.duration = 0.5f;
				tp.method = UITweener.Method.EaseIn;
				// Starts at (−35, +50) × dialogsMulty from the clicked card and ends at (−20, −50)
				// × dialogsMulty from the target card.
				tp.from = new Vector3(clicked_card.iks - 35f * AppConfig.Instance.dialogsMulty, clicked_card.igrek + 50f * AppConfig.Instance.dialogsMulty, -10f);
				tp.to = new Vector3(c.iks - 20f * AppConfig.Instance.dialogsMulty, c.igrek - 50f * AppConfig.Instance.dialogsMulty, -10f);
				tp.onFinished += this.OnFinishedCureInfected;
				tp.Reset();
				tp.enabled = true;
			} else{
				OnFinishedCureInfected(null);
			}
			Active_infected_cards_quantity -= 1;
		}else{
			CureInfectedCardAnim(c);
			Active_infected_cards_quantity = 0;
		}
		// When no infected entries remain, infected-cure mode is switched off on every card.
		if(_tcc_cs.infected_cards.Count < 1){
			for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
				Card c1 = _tcc_cs.GetCard(i);
				c1.TurnInfectedCure(false);
			}
		}
		// The returned count includes killed entries still in the list.
		return _tcc_cs.infected_cards.Count;
	}
	
	/// <summary>
	/// When the flying sprite arrives, spawns the moss cure animation at the target card, offset by
	/// (−35, −50) × dialogsMulty, then destroys the flying container.
	/// </summary>
	virtual public void OnFinishedCureInfected(UITweener tween){
		if(tween != null){
			tween.onFinished -= this.OnFinishedCureInfected;
			GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_infected_anim_cont_pf);
			InfectedCureAnim anim_cont_cs = anim_cont.GetComponent<InfectedCureAnim>();
			anim_cont_cs.card_to_cure = tween.gameObject.GetComponent<InfectedCure>().card_to_cure;
			anim_cont_cs.sprite.transform.localPosition = new Vector3(anim_cont_cs.card_to_cure.iks - 35f * AppConfig.Instance.dialogsMulty, anim_cont_cs.card_to_cure.igrek - 50f * AppConfig.Instance.dialogsMulty, -10f);
			anim_cont_cs.sprite.depth = _tcc_cs.max_depth;
			Destroy(tween.gameObject);
		}
	}

	/// <summary>
	/// Plays the moss sound and starts the cure animation at (−20, +50) × dialogsMulty from the
	/// card; the animation component receives the card to cure.
	/// </summary>
	public void CureInfectedCardAnim(Card c){
		GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_infected_anim_cont_pf);
		InfectedCureAnim anim_cont_cs = anim_cont.GetComponent<InfectedCureAnim>();
		anim_cont_cs.card_to_cure = c;
		if(_pop_ups_controller.Audio_Source != null){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("moss-cure"));
		}
		anim_cont_cs.sprite.transform.localPosition = new Vector3(anim_cont_cs.card_to_cure.iks - 20f * AppConfig.Instance.dialogsMulty, anim_cont_cs.card_to_cure.igrek + 50f * AppConfig.Instance.dialogsMulty, -10f);
		anim_cont_cs.sprite.depth = _tcc_cs.max_depth;
	}
	
	public int GetSandCardsCount(){
		return _tcc_cs.sand_cards.Count;
	}
	
	/// <summary>
	/// Sends every card in sand_cards, with no killed check, to one sand-cure container. The
	/// container sits at _cure_center_x horizontally and at the parent's origin vertically.
	/// sand_cards in the container is not changed here.
	/// </summary>
	public void CureSand(Card clicked_card){
		GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_sand_cont_pf);
		anim_cont.transform.localPosition = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
		SandCure sand_cure = anim_cont.GetComponent<SandCure>();
		for(int i = 0; i < _tcc_cs.sand_cards.Count; ++i){
			sand_cure.sand_cards.Add(_tcc_cs.GetCard(_tcc_cs.sand_cards[i]));
		}
		UISprite cure_sprite = sand_cure.sand_cure_pf.GetComponent<UISprite>();
		cure_sprite.depth = _tcc_cs.max_depth;

		anim_cont.transform.localScale = new Vector3(.1f, .1f, 1f);
		// The visible grow runs from 0.1 to 2 over 1 s. The TweenPosition below has equal from and
		// to, so it acts only as a 1 s timer for OnFinishedCureSand.
		TweenScale.Begin(anim_cont, 1f, new Vector3(2f, 2f, 2f));
		TweenPosition tp = anim_cont.GetComponent<TweenPosition>();
		if(tp != null){
			tp.duration = 1f;
			tp.method = UITweener.Method.EaseIn;
			tp.from = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
			tp.to = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
			tp.onFinished += this.OnFinishedCureSand;
			tp.Reset();
			tp.enabled = true;
		} else{
			OnFinishedCureSand(null);
		}
		if(_pop_ups_controller.Audio_Source){
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("sand-clear"));
		}
		// Sand-cure mode is switched off on every card at once, not after the animation.
		for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
			Card c = _tcc_cs.GetCard(i);
			c.TurnSandCure(false);
		}
	}
	
	/// <summary>
	/// After the grow, spawns the sand animation at the same spot, passes it the card list gathered
	/// by CureSand, then destroys the first container.
	/// </summary>
	virtual public void OnFinishedCureSand(UITweener tween){
		if(tween != null){
			tween.onFinished -= this.OnFinishedCureSand;
			GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_sand_anim_cont_pf);
			anim_cont.transform.localPosition = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
			anim_cont.transform.localScale = new Vector3(2f, 2f, 2f);
			SandCureAnim anim_cont_cs = anim_cont.GetComponent<SandCureAnim>();
			anim_cont_cs.sand_cards = tween.gameObject.GetComponent<SandCure>().sand_cards;
			anim_cont_cs.sprite.transform.localPosition = new Vector3(0f, 0f, 0f);
			anim_cont_cs.sprite.depth = _tcc_cs.max_depth;

			Destroy(tween.gameObject);
		}
	}
	
	public int GetFrozenCardsCount(){
		return _tcc_cs.ice_cards.Count;
	}

	/// <summary>
	/// Horizontal centre for sand, ice and wood cure animations. This class sets it only to 0, at
	/// declaration and in the puzzle build.
	/// </summary>
	int _cure_center_x = 0;

	/// <summary>
	/// Does nothing while the counter is 0. A null clicked_card marks the final cure: the counter
	/// is zeroed and ice-cure mode is switched off on every card. A non-null card runs a partial
	/// cure without changing the counter. Every card id in ice_cards goes to the animation. The
	/// return value is the container's ice count, which this method does not change.
	/// </summary>
	public int CureIce(Card clicked_card){
		if(_active_ice_cards_quantity > 0){
			GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_ice_cont_pf);
			anim_cont.transform.localPosition = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
			IceCure ice_cure = anim_cont.GetComponent<IceCure>();
			if(clicked_card == null){
				ice_cure.final_cure = true;
				_active_ice_cards_quantity = 0;
			}else{
				ice_cure.final_cure = false;
			}
			for(int i = 0; i < _tcc_cs.ice_cards.Count; ++i){
				ice_cure.ice_cards.Add(_tcc_cs.GetCard(_tcc_cs.ice_cards[i]));
			}
			ice_cure.ice_cure_pf.depth = _tcc_cs.max_depth;
			TweenScale ts = anim_cont.GetComponent<TweenScale>();
			if(ts != null){
				ts.duration = 1f;
				ts.method = UITweener.Method.EaseIn;
				ts.from = new Vector3(.1f, .1f, 1f);
				ts.to = new Vector3(2f, 2f, 1f);
				ts.onFinished += this.OnFinishedCureIce;
				ts.Reset();
				ts.enabled = true;
			} else{
				OnFinishedCureIce(null);
			}
			if(ice_cure.final_cure){
				for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
					Card c = _tcc_cs.GetCard(i);
					c.TurnIceCure(false);
				}
			}
		}
		return _tcc_cs.ice_cards.Count;
	}
	
	/// <summary>
	/// After the scale tween, spawns the ice animation and copies over the final flag and card
	/// list, then destroys the first container and plays the ice-break sound.
	/// </summary>
	virtual public void OnFinishedCureIce(UITweener tween){
		if(tween != null){
			tween.onFinished -= this.OnFinishedCureIce;
			GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_ice_anim_cont_pf);
			anim_cont.transform.localPosition = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
			anim_cont.transform.localScale = new Vector3(2f, 2f, 2f);
			IceCureAnim anim_cont_cs = anim_cont.GetComponent<IceCureAnim>();
			anim_cont_cs.final_cure = tween.gameObject.GetComponent<IceCure>().final_cure;
			anim_cont_cs.ice_cards = tween.gameObject.GetComponent<IceCure>().ice_cards;
			UISprite anim_sprite = anim_cont_cs.anim.GetComponent<UISprite>();
			anim_sprite.transform.localPosition = new Vector3(0f, 0f, 0f);
			anim_sprite.depth = _tcc_cs.max_depth;

			Destroy(tween.gameObject);
			if(_pop_ups_controller.Audio_Source != null){
				_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("icebreak"));
			}
		}
	}
		
	/// <summary>
	/// Passes LevelModel's current wood piece count to every wood card.
	/// </summary>
	public void CureWood(){
		for(int i = 0; i < _tcc_cs.wood_cards.Count; ++i){
			Card c = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
			c.CureWood(LevelModel.Instance.actual_wood_pieces);
		}
	}
	
	/// <summary>
	/// Also has a side effect: with no wood cards left, LevelModel's wood pieces are reset to 0 and
	/// wood is marked cured.
	/// </summary>
	public int GetWoodCardsCount(){
		if(_tcc_cs.wood_cards.Count < 1){
			LevelModel.Instance.actual_wood_pieces = 0;
			LevelModel.Instance.wood_cured = true;
		}
		return _tcc_cs.wood_cards.Count;
	}
	
	/// <summary>
	/// Runs the wood animation, cures every wood card with 1.8, then clears wood_cards and marks
	/// wood cured in LevelModel.
	/// </summary>
	public void CureAllWood(){
		GameObject anim_cont = NGUITools.AddChild(this.gameObject, cure_wood_pf);
		anim_cont.transform.localPosition = new Vector3(_cure_center_x, -this.gameObject.transform.localPosition.y, -10f);
		anim_cont.transform.localScale *= 2;
		WoodCureAnim anim_cont_cs = anim_cont.GetComponent<WoodCureAnim>();
		UISprite anim_sprite = anim_cont_cs.anim.GetComponent<UISprite>();
		anim_sprite.transform.localPosition = new Vector3(0f, 0f, 0f);
		anim_sprite.depth = _tcc_cs.max_depth;
		for(int i = 0; i < _tcc_cs.wood_cards.Count; ++i){
			Card c = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
			c.CureAllWood(1.8f);
		}
		_tcc_cs.wood_cards = new List<int>();
		LevelModel.Instance.actual_wood_pieces = 0;
		LevelModel.Instance.wood_cured = true;
	}
	
	/// <summary>
	/// Same as CureWood but calls AddWood with the current wood piece count.
	/// </summary>
	public void AddWood(){
		for(int i = 0; i < _tcc_cs.wood_cards.Count; ++i){
			Card c = _tcc_cs.GetCard(_tcc_cs.wood_cards[i]);
			c.AddWood(LevelModel.Instance.actual_wood_pieces);
		}
	}
	
	/// <summary>
	/// Counts cobwebs by asking each card, rather than by reading the container's cobweb_cards
	/// list.
	/// </summary>
	public int GetCobwebCardsCount(){
		int cobwebs_count = 0;
		for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
			Card c = _tcc_cs.GetCard(i);
			if(c.Cobweb()){
				cobwebs_count++;
			}
		}
		return cobwebs_count;
	}

	/// <summary>
	/// Calls CureCobweb on every card, with or without a cobweb.
	/// </summary>
	public void CureAllCobweb(){
		for(int i = 0; i < _tcc_cs.CardsQuantity() ; ++i){
			Card c = _tcc_cs.GetCard(i);
			c.CureCobweb();
		}
		_active_cobweb_cards_quantity = 0;
	}
	
	/// <summary>
	/// Redistributes the visible cards' main properties as a random permutation. Each pick is drawn
	/// without replacement, so every property set is used exactly once. Random.Range with int
	/// bounds excludes the maximum, so the index stays in range; with 3 cards the picks come from
	/// 3, then 2, then 1 remaining.
	/// </summary>
	public void ShuffleVisibleCards(){
		List<Card> cards = _tcc_cs.VisibleCards();
		List<MainCardProperties> cards_props = new List<MainCardProperties>();
		for(int i = 0; i < cards.Count; ++i){
			cards_props.Add(cards[i].GetMainProperties());
		}
		for(int i = 0; i < cards.Count; ++i){
			Card c = cards[i];
			int random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0, cards_props.Count));
			MainCardProperties main_props = cards_props[random_index];
			c.SetMainProperties(main_props);
			cards_props.RemoveAt(random_index);
		}
	}

	/// <summary>
	/// Turns face up every card that is not killed, hidden or not.
	/// </summary>
	public void UncoverAllCards(){
		foreach(Card card in _tcc_cs.Cards()){
			if(!card.killed){
				card.ShowFace(true, false);
			}
		}
	}
	
	/// <summary>
	/// Reveals up to quantity random hidden cards; a request of 5 with 3 hidden reveals 3. For
	/// each, a container flies from start_position to the card in 0.7 s, then MoveAnimCompleted
	/// plays the reveal and turns the face up.
	/// </summary>
	public void UncoverXCards(int quantity, Vector3 start_position){
		List<Card> hidden_cards = _tcc_cs.HiddenCards();
		if(quantity > hidden_cards.Count){
			quantity = hidden_cards.Count;
		}
		for(int i = 0; i < quantity; ++i){
			int random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0, hidden_cards.Count));
			Card c = hidden_cards[random_index];
			GameObject anim_cont = NGUITools.AddChild(this.gameObject, show_cards_pf);
			// start_position is a Vector3 value, so setting z only changes the local copy.
			start_position.z = -10f;
			anim_cont.transform.localPosition = start_position;
			TweenContainer tween_container = anim_cont.GetComponent<TweenContainer>();
			tween_container.needed_card = c;
			tween_container.show_face = true;
			TweenPosition tp = TweenPosition.Begin(anim_cont, 0.7f, c.transform.localPosition);
			tp.onFinished += this.MoveAnimCompleted;
			hidden_cards.RemoveAt(random_index);
		}
	}
	
	/// <summary>
	/// Shared finish step for UncoverXCards and HideXCards. It spawns the show-cards animation at
	/// the arrival point and passes the card and its show_face flag as event args, then destroys
	/// the flying container. ShowCardsAnimCompleted applies the face once the animation ends.
	/// </summary>
	void MoveAnimCompleted(UITweener ui_tween){
		GameObject anim_cont = NGUITools.AddChild(this.gameObject, show_cards_anim_pf);
		Vector3 anim_position = ui_tween.gameObject.transform.localPosition;
		anim_position.z = -10f;
		anim_cont.transform.localPosition = anim_position;
		AnimContainer anim_container = anim_cont.GetComponent<AnimContainer>();
		anim_container.game_event_args.selected_card = ui_tween.gameObject.GetComponent<TweenContainer>().needed_card;
		anim_container.game_event_args.positive = ui_tween.gameObject.GetComponent<TweenContainer>().show_face;
		anim_container.AnimCompleted += ShowCardsAnimCompleted;
		Destroy(ui_tween.gameObject);
	}
	
	void ShowCardsAnimCompleted(GameEventArgs gea){
		gea.selected_card.ShowFace(gea.positive, false);
	}
	
	/// <summary>
	/// Only visible cards that are not activated and have at least one covering card can be hidden.
	/// If quantity is larger than that count, the extra iterations do nothing.
	/// </summary>
	public void HideXCards(int quantity, Vector3 start_position){
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for(int i = visible_cards.Count - 1; i >= 0; --i){
			Card c = visible_cards[i];
			if(c.activated || c.Over_cards < 1){
				visible_cards.RemoveAt(i);
			}
		}
		for(int i = 0; i < quantity; ++i){
			if(visible_cards.Count > 0){
				int random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0, visible_cards.Count));
				Card c = visible_cards[random_index];
				GameObject anim_cont = NGUITools.AddChild(this.gameObject, show_cards_pf);
				start_position.z = -10f;
				anim_cont.transform.localPosition = start_position;
				TweenContainer tween_container = anim_cont.GetComponent<TweenContainer>();
				tween_container.needed_card = c;
				tween_container.show_face = false;
				TweenPosition tp = TweenPosition.Begin(anim_cont, 0.7f, c.transform.localPosition);
				tp.onFinished += this.MoveAnimCompleted;
				visible_cards.RemoveAt(random_index);
			}
		}
	}

	/// <summary>
	/// Picks up to quantity random cards that are both live and activated, without repeats, and
	/// starts their fall. The returned array is sized to the clamped count: asking for 4 with 2
	/// eligible returns 2.
	/// </summary>
	public Card[] StrikeCards(int quantity){
		Card[] cards = _tcc_cs.Cards();
		List<Card> not_killed_cards = new List<Card>();
		for(int i = 0; i < cards.Length; ++i){
			Card card = cards[i];
			if(!card.killed && card.activated){
				not_killed_cards.Add(card);
			}
		}
		int cards_for_this_strike;
		if(quantity > not_killed_cards.Count){
			cards_for_this_strike = not_killed_cards.Count;
		}else{
			cards_for_this_strike = quantity;
		}
		Card[] cards_to_return = new Card[cards_for_this_strike];
		for(int i = 0; i < cards_for_this_strike; ++i){
			int random_index = Mathf.FloorToInt(UnityEngine.Random.Range(0, not_killed_cards.Count));
			Card card = not_killed_cards[random_index];
			card.FallDown(2.3f);
			cards_to_return[i] = card;
			not_killed_cards.RemoveAt(random_index);
		}
		return cards_to_return;
	}
	
	/// <summary>
	/// Puzzle mode only: sets highlight on or off for every activated visible card, depending on
	/// whether CardOperations says it matches card_face.
	/// </summary>
	public void HighlightMatchingCards(string card_face){
		if(LevelModel.Instance.level.mode == "puzzle"){
			List<Card> visible_cards = _tcc_cs.VisibleCards();
			CardOperations cop = new CardOperations();
			for(int i = 0; i < visible_cards.Count; ++i){
				if(visible_cards[i].activated){
					bool is_matched = cop.CompareCards(card_face, visible_cards[i].getFace());
					visible_cards[i].TurnHighlight(is_matched);
				}
			}
		}
	}
	
	/// <summary>
	/// Shakes every activated visible card that matches card_face and returns true if at least one
	/// did.
	/// </summary>
	public bool CheckMissedMove(string card_face){
		bool is_matched;
		bool is_missed = false;
		CardOperations cop = new CardOperations();
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for(int i = 0; i < visible_cards.Count; ++i){
			if(visible_cards[i].activated){
				is_matched = cop.CompareCards(card_face, visible_cards[i].getFace());
				if(is_matched){
					visible_cards[i].ShakeMe();
					is_missed = true;
				}
			}
		}
		return is_missed;
	}
	
	/// <summary>
	/// Returns true on the first pairing of an open value with a matching activated visible card;
	/// returns false when either list is empty.
	/// </summary>
	public bool CheckMovePossibility(List<string> open_cards_values){
		string value;
		bool is_move_possible;
		CardOperations cop = new CardOperations();
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for(int i = 0; i < open_cards_values.Count; ++i){
			value = open_cards_values[i];
			for(int j = 0; j < visible_cards.Count; ++j){
				if(visible_cards[j].activated){
					is_move_possible = cop.CompareCards(value, visible_cards[j].getFace());
					if(is_move_possible){
						return true;
					}
				}
			}
		}
		return false;
	}

	public int RemainingCards(){
		return _tcc_cs.RemainingCards();
	}
	
	/// <summary>
	/// Before any build, _tcc_cs is null and an empty list is returned.
	/// </summary>
	public List<Card> MatchingCards(string card_face){
		List<Card> cards = new List<Card>();
		if(_tcc_cs == null){
			return cards;
		}
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		CardOperations cop = new CardOperations();
		for(int i = 0; i < visible_cards.Count; ++i){
			if(visible_cards[i].activated){
				bool is_matched = cop.CompareCards(card_face, visible_cards[i].getFace());
				if(is_matched){
					cards.Add(visible_cards[i]);
				}
			}
		}
		return cards;
	}
	
	/// <summary>
	/// Switches viewfinder mode on activated visible cards only.
	/// </summary>
	public void ViewfindersMode(bool b){
		List<Card> visible_cards = _tcc_cs.VisibleCards();
		for(int i = 0; i < visible_cards.Count; ++i){
			if(visible_cards[i].activated){
				visible_cards[i].ViewfinderMode(b);
			}
		}
	}
	
	public void PointsAnim(Card c, double points){
	}
	
	//GETTERS SETTERS
	public bool Start_animation_finished{
		get{return _start_animation_finished;}
	}

	/// <summary>
	/// The getter reads the container's live list count, not the stored field. The setter stores
	/// the value and turns off the HUD's cobweb boost once the list is empty. The wax property
	/// behaves the same way.
	/// </summary>
	public int Active_cobweb_cards_quantity{
		get{return _tcc_cs.cobweb_cards.Count;}
		set{
			_active_cobweb_cards_quantity = value;
			if(_tcc_cs.cobweb_cards.Count < 1){
				_hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_COBEWEB);
			}
		}
	}
	
	public int Active_ice_cards_quantity{
		get{return _tcc_cs.ice_cards.Count;}
		set{_active_ice_cards_quantity = value;}
	}
	
	/// <summary>
	/// Unlike the other counters, this getter returns the stored field rather than the list count.
	/// </summary>
	public int Active_infected_cards_quantity{
		get{return _active_infected_cards_quantity;}
		set{
			_active_infected_cards_quantity = value;
			if(_tcc_cs.infected_cards.Count < 1){
				_hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_INFECTED);
			}
		}
	}

	public int Active_sand_cards_quantity{
		get{return _tcc_cs.sand_cards.Count;}
		set{_active_sand_cards_quantity = value;}
	}
	
	public int Active_wax_cards_quantity{
		get{return _tcc_cs.wax_cards.Count;}
		set{
			_active_wax_cards_quantity = value;
			if(_tcc_cs.wax_cards.Count < 1){
				_hud_game.DeactivateCure(AppConfig.BOOST_CURE_ALL_WAX);
			}
		}
	}
	
	//DISABLE KEYS
	public void DisableKeyCards(){
		for(int i = 0; i < _tcc_cs.key_cards.Count; ++i){
			Card c = _tcc_cs.key_cards[i];
			c.KeyMode(false);
		}
	}
	
	//LAST CARDS CHECK (BLITZ)
	public bool CheckTimeLine(){
		return _tcc_cs.CheckTimeLine();
	}
	
	///EXPLOSION CURES
	public void DeactivateCard(int card_id){
		Card c = _tcc_cs.GetCard(card_id);
		c.Deactivate();
	}
	
	//SET DEPTHS
	public void SetDepth(int my_depth){
		min_depth = my_depth;
	}
	
	/// <summary>
	/// Returns a new list of every card that is both live and activated.
	/// </summary>
	public List<Card> AddExplosivesHorizontal(){
		Card[] cards = _tcc_cs.Cards();
		List<Card> not_killed_cards = new List<Card>();
		for(int i = 0; i < cards.Length; ++i){
			Card card = cards[i];
			if(!card.killed && card.activated){
				not_killed_cards.Add(card);
			}
		}
		List<Card> cards_to_return = new List<Card>();
		for(int i = 0; i < not_killed_cards.Count; ++i){
			Card card = not_killed_cards[i];
			cards_to_return.Add(card);
		}
		return cards_to_return;
	}

	public List<Card> AddExplosivesVertical(){
		// Passes −1 to the container's line lookup.
		return _tcc_cs.GetCardsLine(-1);
	}
}
