/*
 * Each card's state is split across private flags and child sprites, and every setter keeps the
 * two in step. SetDepth stacks those sprites in bands above a base depth, and animations spawned
 * as siblings draw above max_depth. A counter of covering cards decides when a card is revealed
 * and activated. Any obstacle flag (wax, infected, sand, ice or wood pieces) blocks both clicks
 * and the activated property, whatever the collider says. Flip and Shake are coroutines that keep
 * the state to restore in fields, which OnDisable also uses. GetMainProperties and
 * SetMainProperties move face, colour and wild between cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A card on the table, in the deck, in a slot or in the jokers (LevelScene, prefab "card_cont_pf").
// Its face and colour are shown by its child sprites; each mode (goal, wild, key, obstacles and their cures) is a child sprite
// made active or inactive. A click fires MouseClick when the card can be played (collider on, no obstacle left).
public class Card : MonoBehaviour {

	/// <summary>
	/// Raised only from OnClick, after the collider and obstacle checks.
	/// </summary>
	public delegate void SendClick(Card c);
	public event SendClick MouseClick;

	public const string BACK_SPRITE = "card_back";
	/// <summary>
	/// Indexed by _color, 0 to 3. This matches CardOperations.COLORS, and generateRandomColors
	/// draws from the same range.
	/// </summary>
	public static string[] COLOR_SPRITES = {"color_piki", "color_karo", "color_trefy", "color_chervy"};
	/// <summary>
	/// The length of each half of a flip, so a whole flip takes about 0.2 seconds.
	/// </summary>
	public const float FLIP_TIME = 0.1f;

	//sprites
	public UISprite card_back_pf;
	public UISprite card_front_pf;
	public UISprite face_sprite;
	public UISprite color_sprite;
	public UISprite part_sprite;
	//marks
	public UISprite goal_sprite;
	public UISprite wild_sprite;
	public UISprite key_sprite;
	public UISprite highlight_sprite;
	public UISprite viewfinder_sprite;
	public UISprite wax_sprite;
	public UISprite wax_cure_sprite;
	public UISprite infected_sprite;
	public UISprite infected_cure_sprite;
	public UISprite sand_sprite;
	public UISprite sand_cure_sprite;
	public UISprite ice_sprite;
	public UISprite ice_cure_sprite;
	public UISprite wood_sprite;
	public UISprite cobweb_sprite;
	//prefabs
	public GameObject card_disap_anim_pf;
	public GameObject card_match_anim_pf;

	public bool killed;
	public bool face_visible;
	public int id;
	public int depth;//layer of the card in the level
	public int min_depth;
	public int max_depth;
	/// <summary>
	/// SetDepth's bands reach d + 4, so max_depth = d + 5 leaves room. Animations at max_depth + 1
	/// draw over every sprite of this card.
	/// </summary>
	public int delta_depth = 5;
	/// <summary>
	/// The target local x and y and the z rotation that StartAnimation moves the card to.
	/// </summary>
	public float iks, igrek, rot;
	public List<int> childs_ids = new List<int>();

	[HideInInspector] public int prev_min_depth;
	[HideInInspector] public bool _ib_mode;
	[HideInInspector] public TableWithCards table;

	private string _face = string.Empty;
	private int _color;
	private bool _activated;
	/// <summary>
	/// The number of cards lying over this one. AddCoveringCard raises it and UncoverCard lowers
	/// it, never below 0.
	/// </summary>
	private int _over_cards;
	private bool _goal, _wild, _key, _cobweb;
	private bool _wax, _wax_cure, _infected, _infected_cure, _sand, _sand_cure, _ice, _ice_cure;
	private int _wood_pieces;
	private bool _flipping, _shaking;
	/// <summary>
	/// The scale and position from before a flip or shake. The coroutine's end or OnDisable puts
	/// them back.
	/// </summary>
	private Vector3 _flip_scale, _shake_position;

	//a flip or a shake cut short by deactivation leaves the card as it was
	void OnDisable(){
		// Unity stops coroutines when the object is deactivated, so the flags would otherwise stay
		// true. ShowFace would then return early forever and ShakeMe would never start again.
		if(_flipping){
			_flipping = false;
			transform.localScale = _flip_scale;
			ApplyFaceVisible();
		}
		if(_shaking){
			_shaking = false;
			transform.localPosition = _shake_position;
		}
	}

	void OnClick(){
		BoxCollider bc = GetComponent<BoxCollider>();
		// A card switched off by Deactivate, CardDisap, FadeAway or FallDown ignores any click
		// that still reaches it.
		if(bc != null && !bc.enabled){
			return;
		}
		if(Blocked()){
			return;
		}
		if(MouseClick != null){
			MouseClick(this);
		}
	}

	//FACE AND COLOR
	public void AddCardFace(string face){
		_face = face;
		// Random.Range with ints excludes the upper bound, so the colour is 0 to 3.
		_color = Random.Range(0, COLOR_SPRITES.Length);
		face_sprite.spriteName = _face;
		color_sprite.spriteName = COLOR_SPRITES[_color];
	}

	public void ApplyFace(string face){
		_face = face;
		face_sprite.spriteName = _face;
	}

	public void ApplyColor(int color){
		_color = color;
		color_sprite.spriteName = COLOR_SPRITES[_color];
	}

	public string getFace(){
		return _face;
	}

	public int getColor(){
		return _color;
	}

	public void ShowFace(bool b, bool at_once){
		// The flag is stored before the flipping check so that a call made mid-flip is not lost.
		// Flip ends with ApplyFaceVisible, which reads the latest value. For example,
		// ShowFace(true) followed by ShowFace(false) during the flip ends showing the back.
		face_visible = b;
		if(_flipping){
			return;
		}
		// A coroutine cannot be started on an inactive object, so an inactive card switches its
		// face at once.
		if(at_once || !gameObject.activeInHierarchy){
			ApplyFaceVisible();
		}else{
			StartCoroutine(Flip());
		}
	}

	void ApplyFaceVisible(){
		card_back_pf.spriteName = BACK_SPRITE;
		NGUITools.SetActive(card_back_pf.gameObject, !face_visible);
		NGUITools.SetActive(card_front_pf.gameObject, face_visible);
		NGUITools.SetActive(face_sprite.gameObject, face_visible);
		NGUITools.SetActive(color_sprite.gameObject, face_visible);
	}

	IEnumerator Flip(){
		_flipping = true;
		_flip_scale = transform.localScale;
		Vector3 scale = _flip_scale;
		// The first half squashes x from full width to nearly 0, the sprites swap at the midpoint,
		// and the second half stretches x back.
		for(float t = 0; t < FLIP_TIME; t += Time.deltaTime){
			transform.localScale = new Vector3(scale.x * (1f - t / FLIP_TIME), scale.y, scale.z);
			yield return null;
		}
		ApplyFaceVisible();
		for(float t = 0; t < FLIP_TIME; t += Time.deltaTime){
			transform.localScale = new Vector3(scale.x * t / FLIP_TIME, scale.y, scale.z);
			yield return null;
		}
		// The loop stops just short of full width, so the exact saved scale is put back here.
		transform.localScale = scale;
		_flipping = false;
		// Applied again to pick up any ShowFace call made during the second half.
		ApplyFaceVisible();
	}

	public void UncoverPartMode(bool b){
		NGUITools.SetActive(part_sprite.gameObject, b);
	}

	public void GrayMe(bool b){
		Tint(b ? Color.gray : Color.white);
	}

	public void BlackMe(bool b){
		Tint(b ? Color.black : Color.white);
	}

	void Tint(Color c){
		card_back_pf.color = c;
		card_front_pf.color = c;
		face_sprite.color = c;
		color_sprite.color = c;
	}

	//DEPTH
	public void SetDepth(int d){
		// Keeps the old base depth before it is replaced.
		prev_min_depth = min_depth;
		min_depth = d;
		max_depth = d + delta_depth;
		// Bands: d for back and front, d+1 for face and colour, d+2 for obstacles and the part
		// mark, d+3 for marks and cures, d+4 for highlight and viewfinder. For example, d = 10
		// gives highlight 14 and max_depth 15.
		card_back_pf.depth = d;
		card_front_pf.depth = d;
		face_sprite.depth = d + 1;
		color_sprite.depth = d + 1;
		part_sprite.depth = d + 2;
		wax_sprite.depth = d + 2;
		infected_sprite.depth = d + 2;
		sand_sprite.depth = d + 2;
		ice_sprite.depth = d + 2;
		wood_sprite.depth = d + 2;
		cobweb_sprite.depth = d + 2;
		goal_sprite.depth = d + 3;
		wild_sprite.depth = d + 3;
		key_sprite.depth = d + 3;
		wax_cure_sprite.depth = d + 3;
		infected_cure_sprite.depth = d + 3;
		sand_cure_sprite.depth = d + 3;
		ice_cure_sprite.depth = d + 3;
		highlight_sprite.depth = d + 4;
		viewfinder_sprite.depth = d + 4;
	}

	//COVERING AND STATE
	public bool activated{
		// A card that Activate switched on still reads as not activated while any obstacle
		// remains.
		get{return _activated && !Blocked();}
	}

	public int Over_cards{
		get{return _over_cards;}
	}

	bool Blocked(){
		// Cobweb is not in this list, so a cobweb card is not blocked.
		return _wax || _infected || _sand || _ice || _wood_pieces > 0;
	}

	public void Activate(){
		_activated = true;
		GetComponent<BoxCollider>().enabled = true;
	}

	public void Deactivate(){
		_activated = false;
		GetComponent<BoxCollider>().enabled = false;
	}

	public void UncoverCard(){
		// For example, a card covered by 2 cards is revealed only on the second call. A call at 0
		// goes to -1, is set back to 0, and reveals and activates the card again.
		_over_cards--;
		if(_over_cards < 1){
			_over_cards = 0;
			ShowFace(true, false);
			Activate();
		}
	}

	public int AddCoveringCard(){
		// Returns the new count, and the card stays deactivated while any covering card is
		// counted.
		_over_cards++;
		Deactivate();
		return _over_cards;
	}

	//ANIMATIONS
	public void StartAnimation(float delay, bool last){
		//last: the deal's end is handled by TableWithCards (OnAnimFinished)
		transform.localRotation = Quaternion.Euler(0, 0, rot);
		// Moves the card from where it is now to (iks, igrek). The delay lets the cards of a deal
		// start one after another.
		TweenPosition tp = TweenPosition.Begin(gameObject, AppConfig.Instance.Start_single_card_animation_duration, new Vector3(iks, igrek, 0));
		tp.method = UITweener.Method.EaseOut;
		tp.delay = delay;
	}

	public void CardDisap(bool show_face, int anim_depth_shift, bool slow){
		// The collider goes off first so the card takes no clicks while it disappears.
		GetComponent<BoxCollider>().enabled = false;
		if(show_face){
			ShowFace(true, true);
		}
		// The animation is a sibling under the same parent so it uses the card's coordinates. Its
		// z of -1 puts it in front.
		GameObject anim_go = NGUITools.AddChild(transform.parent.gameObject, card_disap_anim_pf);
		Vector3 pos = transform.localPosition;
		pos.z = -1f;
		anim_go.transform.localPosition = pos;
		CardDisapAnim anim_cs = anim_go.GetComponent<CardDisapAnim>();
		anim_cs.card = this;
		// anim_depth_shift lets several animations started together stack above each other.
		anim_cs.animSprite.depth = max_depth + 1 + anim_depth_shift;
		if(slow){
			anim_cs.SetSpeed(8);
		}
	}

	public void CardMatchAnim(){
		GameObject anim_go = NGUITools.AddChild(transform.parent.gameObject, card_match_anim_pf);
		Vector3 pos = transform.localPosition;
		pos.z = -1f;
		anim_go.transform.localPosition = pos;
		CardMatchAnim anim_cs = anim_go.GetComponent<CardMatchAnim>();
		anim_cs.card = this;
		anim_cs.animSprite.depth = max_depth + 1;
	}

	public void FadeAway(float time){
		GetComponent<BoxCollider>().enabled = false;
		// The UIPanel is added once if missing, so TweenAlpha fades the card together with all its
		// child sprites.
		if(GetComponent<UIPanel>() == null){
			gameObject.AddComponent<UIPanel>();
		}
		TweenAlpha ta = TweenAlpha.Begin(gameObject, time, 0f);
		ta.onFinished += FadeAwayFinished;
	}

	void FadeAwayFinished(UITweener tween){
		tween.onFinished -= FadeAwayFinished;
		NGUITools.SetActive(gameObject, false);
		// Alpha goes back to 1 after the card is hidden, so it is visible if it is shown again.
		GetComponent<UIPanel>().alpha = 1f;
	}

	public void FallDown(float time){
		GetComponent<BoxCollider>().enabled = false;
		Vector3 pos = transform.localPosition;
		// Just below the bottom of the screen. For example, a 1080 high screen with pixelSize 0.5
		// gives y = -540.
		pos.y = -Screen.height * AppConfig.Instance.pixelSize;
		TweenPosition tp = TweenPosition.Begin(gameObject, time, pos);
		tp.method = UITweener.Method.EaseIn;
		tp.onFinished += FallDownFinished;
	}

	void FallDownFinished(UITweener tween){
		// TweenPosition.Begin reuses the tweener on the object, so handlers that stayed subscribed
		// would pile up on later tweens.
		tween.onFinished -= FallDownFinished;
		NGUITools.SetActive(gameObject, false);
	}

	public void ShakeMe(){
		// Skips a second shake while one is running, and a card that is not active.
		if(!_shaking && gameObject.activeInHierarchy){
			StartCoroutine(Shake());
		}
	}

	IEnumerator Shake(){
		_shaking = true;
		_shake_position = transform.localPosition;
		Vector3 pos = _shake_position;
		// The shifts shrink to settle the card and are scaled by dialogsMulty; for example, 1.125
		// gives a first shift of -6.75. Six steps of 0.04 seconds last about 0.24 seconds.
		float[] shifts = {-6f, 6f, -4f, 4f, -2f, 2f};
		for(int i = 0; i < shifts.Length; ++i){
			transform.localPosition = pos + new Vector3(shifts[i] * AppConfig.Instance.dialogsMulty, 0, 0);
			yield return new WaitForSeconds(0.04f);
		}
		transform.localPosition = pos;
		_shaking = false;
	}

	public void TurnHighlight(bool b){
		NGUITools.SetActive(highlight_sprite.gameObject, b);
	}

	public void ViewfinderMode(bool b){
		NGUITools.SetActive(viewfinder_sprite.gameObject, b);
	}

	//MARKS
	public bool Key{
		get{return _key;}
	}

	public void KeyMode(bool b){
		_key = b;
		NGUITools.SetActive(key_sprite.gameObject, b);
	}

	public bool IsKeyMode(){
		return _key;
	}

	public void turnGoal(bool b){
		_goal = b;
		NGUITools.SetActive(goal_sprite.gameObject, b);
	}

	public bool Goal(){
		return _goal;
	}

	public void WildMode(bool b){
		_wild = b;
		NGUITools.SetActive(wild_sprite.gameObject, b);
	}

	public bool Wild(){
		return _wild;
	}

	public void TurnWax(bool b){
		_wax = b;
		NGUITools.SetActive(wax_sprite.gameObject, b);
	}

	public void TurnWaxCure(bool b){
		_wax_cure = b;
		NGUITools.SetActive(wax_cure_sprite.gameObject, b);
	}

	public bool Wax_cure(){
		return _wax_cure;
	}

	public void CureWax(){
		TurnWax(false);
	}

	public void TurnInfected(bool b){
		_infected = b;
		NGUITools.SetActive(infected_sprite.gameObject, b);
	}

	public void TurnInfectedCure(bool b){
		_infected_cure = b;
		NGUITools.SetActive(infected_cure_sprite.gameObject, b);
	}

	public bool Infected_cure(){
		return _infected_cure;
	}

	public void CureInfected(){
		TurnInfected(false);
	}

	public void TurnSand(bool b){
		_sand = b;
		NGUITools.SetActive(sand_sprite.gameObject, b);
	}

	public void TurnSandCure(bool b){
		_sand_cure = b;
		NGUITools.SetActive(sand_cure_sprite.gameObject, b);
	}

	public bool Sand_cure(){
		return _sand_cure;
	}

	public bool IsSand(){
		return _sand;
	}

	public void CureSand(){
		TurnSand(false);
	}

	public void TurnIce(bool b){
		_ice = b;
		NGUITools.SetActive(ice_sprite.gameObject, b);
	}

	public void TurnIceCure(bool b){
		_ice_cure = b;
		NGUITools.SetActive(ice_cure_sprite.gameObject, b);
	}

	public bool Ice_cure(){
		return _ice_cure;
	}

	public bool IsFrozen(){
		return _ice;
	}

	//what: "all" takes the ice and the ice cure mark away, anything else the ice only; fade: the ice fades out first
	public void CureIce(string what, bool fade){
		if(what == "all"){
			TurnIceCure(false);
		}
		// The card stops being blocked at once, even while the ice sprite is still fading.
		_ice = false;
		if(fade && ice_sprite.gameObject.activeInHierarchy){
			TweenAlpha ta = TweenAlpha.Begin(ice_sprite.gameObject, 0.5f, 0f);
			ta.onFinished += IceFaded;
		}else{
			NGUITools.SetActive(ice_sprite.gameObject, false);
		}
	}

	void IceFaded(UITweener tween){
		tween.onFinished -= IceFaded;
		ice_sprite.alpha = 1f;
		// The alpha is reset for the next use. If TurnIce(true) ran during the fade, the ice
		// sprite stays shown.
		NGUITools.SetActive(ice_sprite.gameObject, _ice);
	}

	public void TurnCobweb(bool b){
		_cobweb = b;
		NGUITools.SetActive(cobweb_sprite.gameObject, b);
	}

	public bool Cobweb(){
		return _cobweb;
	}

	public void CureCobweb(){
		TurnCobweb(false);
	}

	//WOOD: the wood mark shows its pieces ("wood_3")
	public void TurnWood(int pieces, bool b){
		// Passing false clears all the wood, whatever the value of pieces.
		ShowWood(b ? pieces : 0);
	}

	public bool IsWoodMode(){
		return _wood_pieces > 0;
	}

	//piece: the number of pieces before this one goes
	public void CureWood(int piece){
		// For example, CureWood(3) leaves "wood_2", and CureWood(1) leaves 0 pieces and hides the
		// wood.
		ShowWood(piece - 1);
	}

	public void AddWood(int piece){
		ShowWood(piece);
	}

	public void CureAllWood(float delay){
		if(gameObject.activeInHierarchy){
			// The delay needs a coroutine, which an inactive card cannot run, so an inactive card
			// is cleared at once.
			StartCoroutine(CureAllWoodIE(delay));
		}else{
			ShowWood(0);
		}
	}

	IEnumerator CureAllWoodIE(float delay){
		yield return new WaitForSeconds(delay);
		ShowWood(0);
	}

	void ShowWood(int pieces){
		// Never below 0. The sprite name is set only when pieces remain, otherwise the sprite is
		// just hidden.
		_wood_pieces = Mathf.Max(pieces, 0);
		if(_wood_pieces > 0){
			wood_sprite.spriteName = "wood_" + _wood_pieces;
		}
		NGUITools.SetActive(wood_sprite.gameObject, _wood_pieces > 0);
	}

	//SHUFFLE
	public MainCardProperties GetMainProperties(){
		// Only face, colour and wild move. Obstacles, goal and key stay with the card object.
		MainCardProperties p = new MainCardProperties();
		p.face = _face;
		p.color = _color;
		p.wild = _wild;
		return p;
	}

	public void SetMainProperties(MainCardProperties p){
		// Uses ApplyFace rather than AddCardFace, so the colour is copied instead of drawn again
		// at random.
		ApplyFace(p.face);
		ApplyColor(p.color);
		WildMode(p.wild);
	}
}
