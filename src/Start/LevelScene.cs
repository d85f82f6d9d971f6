/*
 * Builds the level scene in code and activates it once it is complete. Setup makes an inactive "UI
 * Root (2D)" and a separate "Prefabs" holder, and fills the holder with the templates first (card,
 * tooltips, price tip). It then builds the pop-up controller, whose panels need the card template,
 * and then "Game". Each later script gets references to the objects built before it, so the order
 * of the steps matters. Every field is assigned while the root is inactive, and the one
 * root.SetActive(true) at the end wakes all the scripts with their references in place. The
 * private helpers each build one repeated piece and return it.
 */
using UnityEngine;

// The "LevelScene" scene: "Game" with the deck, its slot and jokers, the table with its cards container and HUD, the streak counter,
// the timer, "Task_info", the score and level number, the undo, end-level and buy-cards buttons, the incidental boosters; the
// "Pop Ups Controller" with the level's panels; and the prefabs that these scripts add, kept under an inactive "Prefabs" holder.
public static class LevelScene
{
	/// <summary>
	/// Each call makes a new root and a new "Prefabs" holder, so the scene is expected to be set up
	/// once. The holder is not under the root and is never activated here, so the templates inside
	/// it stay asleep and unseen while scripts clone them.
	/// </summary>
	public static void Setup()
	{
		// built inactive, so that each script wakes with its fields set, as a loaded scene's do
		GameObject root = SceneBuilder.AddInactive(null, "UI Root (2D)");
		root.AddComponent<UIRoot>();
		GameObject prefabs = SceneBuilder.AddInactive(null, "Prefabs");
		// There is one card template, and it is shared by the deck, the jokers, the table, the
		// wild-cards cubby and pop-up, and the tutorial. It is made before PopUps because the
		// "tutorial" panel's cardPrefab is this same object.
		GameObject card_pf = CardPrefab(prefabs);
		// The two tooltip variants are built the same way and differ only by name. Game and the
		// joker container each get both.
		GameObject tooltip_pf = TooltipPrefab(prefabs, "tooltip");
		GameObject tooltip_phones_pf = TooltipPrefab(prefabs, "tooltip_phones");
		GameObject tip_pf = SceneBuilder.TipPricePrefab(prefabs);

		// The pop-ups come before "Game" so that the controller can be given to Game, the jokers,
		// the HUD and the incidental boosters below. Each of these gets either the GameObject or
		// the component.
		PopUpsControllerGame pop_ups_controller = PopUps(root, card_pf);
		GameObject pop_ups = pop_ups_controller.gameObject;

		GameObject game_go = SceneBuilder.Add(root, "Game");
		// The RemoteManager sits on the same object as Game, one of several objects below that get
		// one next to their script.
		game_go.AddComponent<RemoteManager>();
		Game game = game_go.AddComponent<Game>();
		game.pop_ups_controller = pop_ups;
		game.tooltip_pf = tooltip_pf;
		game.tooltip_phones_pf = tooltip_phones_pf;
		game.tutorial_view_pf = SceneBuilder.TutorialViewPrefab(prefabs, "tutorial_view");
		game.tutorial_view_mobile_pf = SceneBuilder.TutorialViewPrefab(prefabs, "tutorial_view_mobile");
		game.elf_anim_pf = SceneBuilder.Prefab(prefabs, "elf_anim");
		GameObject ferry_pf = SceneBuilder.Prefab(prefabs, "ferry_friend_helper");
		// The ferry template needs a collider so that NGUI's raycast can hit it and its
		// ClickSender receives clicks.
		ferry_pf.AddComponent<BoxCollider>();
		ferry_pf.AddComponent<ClickSender>();
		ferry_pf.AddComponent<FerryFriendHelper>();
		game.ferry_friend_helper_pf = ferry_pf;

		// the deck, its slot and its jokers
		Deck deck = SceneBuilder.Add<Deck>(game_go, "Deck");
		deck.game = game;
		deck.card_cont_pf = card_pf;
		GameObject flying_points_pf = SceneBuilder.Prefab(prefabs, "flying_points");
		// The FlyingPoints label is a child of the template, so every clone carries its own label.
		flying_points_pf.AddComponent<FlyingPoints>().label = SceneBuilder.Label(flying_points_pf, "Label", "");
		deck.flying_points_pf = flying_points_pf;
		// The deck has three open-card slots, each built with its save button and blitz lock by
		// Slot.
		deck.deck_cards_container = SceneBuilder.Add<DeckCardsContainer>(deck.gameObject, "Cards").gameObject;
		deck.slot_1 = Slot(deck.gameObject, "Slot1");
		deck.slot_2 = Slot(deck.gameObject, "Slot2");
		deck.slot_3 = Slot(deck.gameObject, "Slot3");
		deck.deck_counter_go = SceneBuilder.Sprite(deck.gameObject, "Counter", "deck_counter").gameObject;
		deck.deck_counter_txt_go = SceneBuilder.Label(deck.deck_counter_go, "Label", "").gameObject;
		deck.deck_highlight = SceneBuilder.Sprite(deck.gameObject, "Highlight", "deck_highlight");
		GameObject jokers = SceneBuilder.Add(deck.gameObject, "Jokers");
		jokers.AddComponent<RemoteManager>();
		// The joker container shares the card template and both tooltips with Game. It also holds
		// a reference to the pop-up controller component, not just its GameObject.
		JokerContainer joker_container = jokers.AddComponent<JokerContainer>();
		joker_container.card_cont_pf = card_pf;
		// The QuantityField shows the number of jokers left as "xN", for example 3 shows as "x3".
		joker_container.quantity_field = Quantity(jokers).gameObject;
		ClickSender joker_btn = SceneBuilder.Button(jokers, "JokerButton");
		joker_btn.colliding_sprite = SceneBuilder.Sprite(joker_btn.gameObject, "Background", "joker_btn").gameObject;
		joker_container.joker_btn_go = joker_btn.gameObject;
		joker_container.buy_icon = SceneBuilder.Sprite(jokers, "BuyIcon", "cash_icon");
		joker_container.popUpsController = pop_ups_controller;
		joker_container.tooltip_pf = tooltip_pf;
		joker_container.tooltip_phones_pf = tooltip_phones_pf;
		deck.joker_container = jokers;
		game.deck = deck.gameObject;

		// the table, its cards and its HUD
		TableWithCards table = SceneBuilder.Add<TableWithCards>(game_go, "Table");
		table.card_cont_pf = card_pf;
		TableCardsContainer table_cards = SceneBuilder.Add<TableCardsContainer>(table.gameObject, "Cards");
		table_cards.time_line = SceneBuilder.Add<TimeLine>(table_cards.gameObject, "TimeLine");
		table_cards.time_line.line = SceneBuilder.Sprite(table_cards.time_line.gameObject, "Line", "time_line");
		table_cards.time_line.leftHolder = SceneBuilder.Sprite(table_cards.time_line.gameObject, "LeftHolder", "time_line_holder");
		table_cards.time_line.rightHolder = SceneBuilder.Sprite(table_cards.time_line.gameObject, "RightHolder", "time_line_holder");
		table.table_cards_container = table_cards.gameObject;
		table.cure_wax_anim_cont_pf = CurePrefab<WaxCureAnim>(prefabs, "cure_wax_anim", true);
		// The animation component sits on the "Anim" child that AnimatedSprite returns, not on the
		// prefab root, so it is fetched from that child.
		table.cure_wax_anim_cont_pf.GetComponent<WaxCureAnim>().anim = AnimatedSprite(table.cure_wax_anim_cont_pf, "wax_cure_").GetComponent<UISpriteAnimation>();
		table.cure_infected_cont_pf = CurePrefab<InfectedCure>(prefabs, "cure_infected", true);
		table.cure_infected_cont_pf.GetComponent<InfectedCure>().infected_cure_pf = SceneBuilder.Sprite(table.cure_infected_cont_pf, "Cure", "infected_cure").gameObject;
		table.cure_infected_anim_cont_pf = CurePrefab<InfectedCureAnim>(prefabs, "cure_infected_anim", false);
		table.cure_infected_anim_cont_pf.GetComponent<InfectedCureAnim>().sprite = AnimatedSprite(table.cure_infected_anim_cont_pf, "infected_cure_");
		table.cure_sand_cont_pf = CurePrefab<SandCure>(prefabs, "cure_sand", true);
		table.cure_sand_cont_pf.GetComponent<SandCure>().sand_cure_pf = SceneBuilder.Sprite(table.cure_sand_cont_pf, "Cure", "sand_cure").gameObject;
		table.cure_sand_anim_cont_pf = CurePrefab<SandCureAnim>(prefabs, "cure_sand_anim", false);
		table.cure_sand_anim_cont_pf.GetComponent<SandCureAnim>().sprite = AnimatedSprite(table.cure_sand_anim_cont_pf, "sand_cure_");
		table.cure_ice_cont_pf = CurePrefab<IceCure>(prefabs, "cure_ice", false);
		// The TweenScale is added disabled so it doesn't start scaling as soon as a clone wakes.
		// An NGUI tweener runs whenever it is enabled.
		table.cure_ice_cont_pf.AddComponent<TweenScale>().enabled = false;
		table.cure_ice_cont_pf.GetComponent<IceCure>().ice_cure_pf = SceneBuilder.Sprite(table.cure_ice_cont_pf, "Cure", "ice_cure");
		table.cure_ice_anim_cont_pf = CurePrefab<IceCureAnim>(prefabs, "cure_ice_anim", false);
		table.cure_ice_anim_cont_pf.GetComponent<IceCureAnim>().anim = AnimatedSprite(table.cure_ice_anim_cont_pf, "ice_cure_").GetComponent<UISpriteAnimation>();
		table.cure_wood_pf = CurePrefab<WoodCureAnim>(prefabs, "cure_wood", false);
		table.cure_wood_pf.GetComponent<WoodCureAnim>().anim = AnimatedSprite(table.cure_wood_pf, "wood_cure_").GetComponent<UISpriteAnimation>();
		table.show_cards_pf = CurePrefab<TweenContainer>(prefabs, "show_cards", true);
		table.show_cards_anim_pf = CurePrefab<AnimContainer>(prefabs, "show_cards_anim", false);
		table.show_cards_anim_pf.GetComponent<AnimContainer>().anim = AnimatedSprite(table.show_cards_anim_pf, "show_card_").GetComponent<UISpriteAnimation>();

		GameObject hud_go = SceneBuilder.Add(game_go, "HUD");
		hud_go.AddComponent<RemoteManager>();
		HUDGame hud = hud_go.AddComponent<HUDGame>();
		hud.pop_ups_controller = pop_ups;
		hud.game = game;
		// All four boosters share one price-tip template.
		hud.wizard = Booster(hud_go, "Wizard", tip_pf);
		hud.goblin = Booster(hud_go, "Goblin", tip_pf);
		hud.dwarf = Booster(hud_go, "Dwarf", tip_pf);
		hud.elf = Booster(hud_go, "Elf", tip_pf);
		hud.cure_1 = SceneBuilder.Button(hud_go, "Cure1").gameObject;
		hud.cure_1.AddComponent<UISprite>();
		hud.cure_2 = SceneBuilder.Button(hud_go, "Cure2").gameObject;
		hud.cure_2.AddComponent<UISprite>();
		hud.settings_go = SceneBuilder.Button(hud_go, "Settings").gameObject;
		// WildCardsCubby.RemoveCardFromServer fetches its RemoteManager from its own object. That
		// is why the RemoteManager is added to the same "WildCards" button as the cubby.
		ClickSender cubby = SceneBuilder.Button(hud_go, "WildCards");
		cubby.gameObject.AddComponent<RemoteManager>();
		hud.wild_cards_cubby = cubby.gameObject.AddComponent<WildCardsCubby>();
		// The cubby clones this card template for each held wild card. It lays them out
		// card_spacing * dialogsMulty apart, so with a multiplier of 1.5 the third card sits at 2
		// * 30 * 1.5 = 90.
		hud.wild_cards_cubby.card_pf = card_pf;
		// The table gets the HUD object, and the HUD gets Game, so the two can reach each other.
		table.hud_game = hud_go;

		GameObject ib_go = SceneBuilder.Add(game_go, "IncidentalBoosters");
		IncidentalBoosterController ib_controller = ib_go.AddComponent<IncidentalBoosterController>();
		ib_controller.table_cards_container_go = table_cards.gameObject;
		ib_controller.pop_ups_controller_cs = pop_ups_controller;
		// There are four icons, two negative and two positive. The controller toggles them by
		// reference, so the names only label the hierarchy.
		ib_controller.ib_negative_hide_go = IncidentalBoosterIcon(ib_go, "NegativeHide");
		ib_controller.ib_negative_remove_go = IncidentalBoosterIcon(ib_go, "NegativeRemove");
		ib_controller.ib_positive_add_go = IncidentalBoosterIcon(ib_go, "PositiveAdd");
		ib_controller.ib_positive_show_go = IncidentalBoosterIcon(ib_go, "PositiveShow");
		table.i_b_controller_go = ib_go;
		game.table_with_cards = table.gameObject;

		// the streak, the timer, the tasks, the score and the level number
		GameObject series_go = SceneBuilder.Add(game_go, "SeriesCounter");
		series_go.AddComponent<RemoteManager>();
		SeriesCounter series_counter = series_go.AddComponent<SeriesCounter>();
		series_counter.counter_txt = SceneBuilder.Label(series_go, "Counter", "0").gameObject;
		series_counter.bar = SceneBuilder.Add<UISlider>(series_go, "Bar").gameObject;
		// StrikeAnimation is added before its sprite is set. Its OnEnable returns early on a null
		// sprite, but under the inactive root it doesn't run until the end of Setup, when the
		// sprite is already in place.
		series_counter.strike_animation = SceneBuilder.Add<StrikeAnimation>(series_go, "Strike");
		series_counter.strike_animation.sprite = series_counter.strike_animation.gameObject.AddComponent<UISprite>();
		GameObject coin_pf = SceneBuilder.Prefab(prefabs, "streak_coin");
		// The streak coin template gets a collider and a ClickSender, so each coin the counter
		// spawns can be clicked.
		coin_pf.AddComponent<UISprite>().spriteName = "coin";
		coin_pf.AddComponent<BoxCollider>();
		coin_pf.AddComponent<ClickSender>();
		series_counter.coin_pf = coin_pf;
		series_counter.streakText = SceneBuilder.Prefab(prefabs, "streak_text");
		SceneBuilder.Label(series_counter.streakText, "Label", "Streak bonus!");
		game.series_counter = series_go;

		LevelTime level_time = SceneBuilder.Add<LevelTime>(game_go, "LevelTime");
		level_time.minutes_txt = SceneBuilder.Label(level_time.gameObject, "Minutes", "").gameObject;
		level_time.ten_seconds_txt = SceneBuilder.Label(level_time.gameObject, "TenSeconds", "").gameObject;
		level_time.seconds_txt = SceneBuilder.Label(level_time.gameObject, "Seconds", "").gameObject;
		level_time.background = SceneBuilder.Sprite(level_time.gameObject, "Background", "time_bg");
		game.level_time = level_time.gameObject;

		TaskInfo task_info = SceneBuilder.Add<TaskInfo>(game_go, "Task_info");
		// The six task icons are buttons so that a click can slide out the matching hint. Their
		// symbol sprite names come from their names, for example "TaskCardsDeck" uses
		// "taskcardsdeck".
		task_info.task_goal = TaskIcon(task_info.gameObject, "TaskGoal", true);
		task_info.task_cards_deck = TaskIcon(task_info.gameObject, "TaskCardsDeck", true);
		task_info.task_time = TaskIcon(task_info.gameObject, "TaskTime", true);
		task_info.task_cards_table = TaskIcon(task_info.gameObject, "TaskCardsTable", true);
		task_info.task_streak = TaskIcon(task_info.gameObject, "TaskStreak", true);
		task_info.task_no_joker = TaskIcon(task_info.gameObject, "TaskNoJoker", true);
		// The hints panel is a UIPanel because TaskHint rests outside its clip and slides slide *
		// dialogsMulty to the left into view. With 360 and a multiplier of 1 that is 360 units.
		task_info.hints_container_go = SceneBuilder.Add<UIPanel>(task_info.gameObject, "Hints").gameObject;
		task_info.hint_1 = Hint(task_info.hints_container_go, "Hint1");
		task_info.hint_2 = Hint(task_info.hints_container_go, "Hint2");
		task_info.hint_3 = Hint(task_info.hints_container_go, "Hint3");
		task_info.hint_4 = Hint(task_info.hints_container_go, "Hint4");
		task_info.hint_5 = Hint(task_info.hints_container_go, "Hint5");
		task_info.hint_6 = Hint(task_info.hints_container_go, "Hint6");
		game.task_info = task_info.gameObject;

		game.points = SceneBuilder.Add<PointsIngame>(game_go, "Points");
		game.points.number = SceneBuilder.Label(game.points.gameObject, "Number", "0");
		game.points.icon = SceneBuilder.Sprite(game.points.gameObject, "Icon", "points_icon");
		LevelNumberIngame level_number = SceneBuilder.Add<LevelNumberIngame>(game_go, "LevelNumber");
		level_number.number = SceneBuilder.Label(level_number.gameObject, "Number", "");
		level_number.background = SceneBuilder.Sprite(level_number.gameObject, "Background", "level_number_bg");

		// the buttons and the decor that the level moves or hides
		ClickSender undo = SceneBuilder.Button(game_go, "Undo");
		UndoBtn undo_btn = undo.gameObject.AddComponent<UndoBtn>();
		undo_btn.btn_sprite = SceneBuilder.Sprite(undo.gameObject, "Button", "undo_btn");
		undo_btn.buy_icon = SceneBuilder.Sprite(undo.gameObject, "BuyIcon", "cash_icon");
		game.undo_btn_go = undo.gameObject;
		game.end_level_btn_go = SceneBuilder.Button(game_go, "EndLevel").gameObject;
		game.buy_cards_btn_go = SceneBuilder.Button(game_go, "BuyCards").gameObject;
		game.bottom_deck_ui = SceneBuilder.Sprite(game_go, "BottomDeck", "bottom_deck");
		game.bottom_boosters_ui = SceneBuilder.Sprite(game_go, "BottomBoosters", "bottom_boosters");
		game.bottom_wild_ui = SceneBuilder.Sprite(game_go, "BottomWild", "bottom_wild");
		game.deck_puzzle_right_decor = SceneBuilder.Sprite(game_go, "DeckPuzzleRightDecor", "deck_puzzle_right_decor");
		game.wild_puzzle_right_decor = SceneBuilder.Sprite(game_go, "WildPuzzleRightDecor", "wild_puzzle_right_decor");
		game.deck_blitz_right_decor = SceneBuilder.Sprite(game_go, "DeckBlitzRightDecor", "deck_blitz_right_decor");
		// Only the UISprite component is disabled, not its GameObject, so the blitz decor is built
		// but not drawn until something enables it.
		game.deck_blitz_right_decor.enabled = false;
		game.deck_blitz_left_panel = SceneBuilder.Sprite(game_go, "DeckBlitzLeftPanel", "deck_blitz_left_panel");
		game.deck_blitz_left_panel.enabled = false;
		game.boosters_left_decor = SceneBuilder.Sprite(game_go, "BoostersLeftDecor", "boosters_left_decor");
		game.boosters_top_decor = SceneBuilder.Sprite(game_go, "BoostersTopDecor", "boosters_top_decor");
		game.sand_decor_puzzle = SceneBuilder.Add<UIPanel>(game_go, "SandDecorPuzzle");
		game.sand_decor_blitz = SceneBuilder.Add<UIPanel>(game_go, "SandDecorBlitz");
		// The blocker is a bare collider under "Game", kept by Game as colliderBlocker.
		game.colliderBlocker = SceneBuilder.Add<BoxCollider>(game_go, "ColliderBlocker");

		// The wild-cards pop-up is an inactive child of the controller, so it counts toward
		// ActivatedPopUps only while it is shown.
		WildCardsPanel wild_cards = SceneBuilder.AddInactive(pop_ups, "wild_cards").AddComponent<WildCardsPanel>();
		wild_cards.game_go = game_go;
		wild_cards.hud_game_go = hud_go;
		wild_cards.card_cont_pf = card_pf;
		wild_cards.close_btn_go = SceneBuilder.Button(wild_cards.gameObject, "Close").gameObject;
		wild_cards.left_btn_go = WildScrollButton(wild_cards.gameObject, "Left");
		wild_cards.right_btn_go = WildScrollButton(wild_cards.gameObject, "Right");
		GameObject carousel = SceneBuilder.Add(wild_cards.gameObject, "Cards");
		carousel.AddComponent<BoxCollider>();
		// The carousel's collider gives NGUI something to hit when the player drags or clicks
		// across the cards.
		carousel.AddComponent<Carousel>();
		wild_cards.wild_cards_container = carousel;

		TutorialPanelManager tutorial = SceneBuilder.AddInactive(pop_ups, "tutorial_panel").AddComponent<TutorialPanelManager>();
		tutorial.joker = joker_container;
		tutorial.arrow = SceneBuilder.AddInactive(tutorial.gameObject, "Arrow").AddComponent<UISprite>().transform;
		tutorial.arrow.GetComponent<UISprite>().spriteName = "tutorial_arrow";
		tutorial.textPanel = SceneBuilder.TutorialText(tutorial.gameObject);
		// The circle needs the collider to catch clicks. It keeps a reference back to its panel
		// manager.
		tutorial.tutorialCircle = SceneBuilder.AddInactive(tutorial.gameObject, "Circle").AddComponent<TutorialCircleManagerInLevel>();
		tutorial.tutorialCircle.gameObject.AddComponent<BoxCollider>();
		tutorial.tutorialCircle.gameObject.AddComponent<UISprite>().spriteName = "tutorial_circle";
		tutorial.tutorialCircle.panelManager = tutorial;
		pop_ups_controller.tutorialPanel = tutorial;
		// Activating the root wakes every script under it in one pass. This includes
		// PopUpsControllerBase.Awake, which registers this controller as AppConfig's
		// popupsController, the one the error paths use to show "connection_problem".
		root.SetActive(true);
	}

	// The card (a button in the wild-cards pop-up): its back, front, face and colour, and one child sprite for each mark and obstacle; its vanish and match animations.
	static GameObject CardPrefab(GameObject prefabs)
	{
		// The card is a button, with a collider and a ClickSender. Its TweenPosition is added
		// disabled so that it moves only when a tween is begun.
		GameObject card_go = SceneBuilder.Prefab(prefabs, "card");
		card_go.AddComponent<BoxCollider>();
		card_go.AddComponent<ClickSender>();
		card_go.AddComponent<TweenPosition>().enabled = false;
		Card card = card_go.AddComponent<Card>();
		card.card_back_pf = SceneBuilder.Sprite(card_go, "Back", Card.BACK_SPRITE);
		card.card_front_pf = SceneBuilder.Sprite(card_go, "Front", "card_front");
		card.face_sprite = SceneBuilder.Sprite(card_go, "Face", "");
		card.color_sprite = SceneBuilder.Sprite(card_go, "Color", "");
		// Every mark and obstacle is a hidden child sprite, so a fresh card clone shows only its
		// back, front, face and colour.
		card.part_sprite = Mark(card_go, "Part");
		card.goal_sprite = Mark(card_go, "Goal");
		card.wild_sprite = Mark(card_go, "Wild");
		card.key_sprite = Mark(card_go, "Key");
		card.highlight_sprite = Mark(card_go, "Highlight");
		card.viewfinder_sprite = Mark(card_go, "Viewfinder");
		card.wax_sprite = Mark(card_go, "Wax");
		card.wax_cure_sprite = Mark(card_go, "WaxCure");
		card.infected_sprite = Mark(card_go, "Infected");
		card.infected_cure_sprite = Mark(card_go, "InfectedCure");
		card.sand_sprite = Mark(card_go, "Sand");
		card.sand_cure_sprite = Mark(card_go, "SandCure");
		card.ice_sprite = Mark(card_go, "Ice");
		card.ice_cure_sprite = Mark(card_go, "IceCure");
		card.wood_sprite = Mark(card_go, "Wood");
		card.cobweb_sprite = Mark(card_go, "Cobweb");
		// The vanish and match animations are separate templates in the holder, handed to the card
		// to clone when needed.
		GameObject disap_pf = SceneBuilder.Prefab(prefabs, "card_disap_anim");
		CardDisapAnim disap = disap_pf.AddComponent<CardDisapAnim>();
		disap.animSprite = disap_pf.AddComponent<UISprite>();
		disap.animAnim = Animation(disap_pf, "card_disap_");
		card.card_disap_anim_pf = disap_pf;
		GameObject match_pf = SceneBuilder.Prefab(prefabs, "card_match_anim");
		CardMatchAnim match = match_pf.AddComponent<CardMatchAnim>();
		match.animSprite = match_pf.AddComponent<UISprite>();
		match.animAnim = Animation(match_pf, "card_match_");
		card.card_match_anim_pf = match_pf;
		return card_go;
	}

	// A cure's or an animation's prefab root (with the TweenPosition that moves it, where it moves).
	static GameObject CurePrefab<T>(GameObject prefabs, string name, bool moves) where T : Component
	{
		GameObject go = SceneBuilder.Prefab(prefabs, name);
		go.AddComponent<T>();
		if (moves)
		{
			// The tween is added disabled so that it doesn't play from its default values when a
			// clone wakes.
			go.AddComponent<TweenPosition>().enabled = false;
		}
		return go;
	}

	// A child sprite that plays its frames once.
	static UISprite AnimatedSprite(GameObject parent, string frame_prefix)
	{
		UISprite sprite = SceneBuilder.Add<UISprite>(parent, "Anim");
		// The UISpriteAnimation goes on the same child object as the sprite it drives.
		Animation(sprite.gameObject, frame_prefix);
		return sprite;
	}

	/// <summary>
	/// The sprite name is the lower-cased name, for example "WaxCure" uses "waxcure". The sprite
	/// starts inactive, so the mark is hidden until shown.
	/// </summary>
	static UISprite Mark(GameObject card_go, string name)
	{
		UISprite sprite = SceneBuilder.Sprite(card_go, name, name.ToLower());
		sprite.gameObject.SetActive(false);
		return sprite;
	}

	// A sprite animation played once through its frames.
	static UISpriteAnimation Animation(GameObject go, string frame_prefix)
	{
		// loop is false, so each animation plays its frames once and stops.
		UISpriteAnimation anim = go.AddComponent<UISpriteAnimation>();
		anim.loop = false;
		// There are always four frames, numbered from 1. For example, "card_match_" gives
		// card_match_1 through card_match_4.
		for (int i = 1; i <= 4; i++)
		{
			anim.spriteNames.Add(frame_prefix + i);
		}
		return anim;
	}

	/// <summary>
	/// TooltipManager.Init later turns on only the cash or the coin icon to match the price type.
	/// It places the tooltip beside its target and destroys it after three seconds.
	/// </summary>
	static GameObject TooltipPrefab(GameObject prefabs, string name)
	{
		GameObject tooltip_go = SceneBuilder.Prefab(prefabs, name);
		TooltipManager tooltip = tooltip_go.AddComponent<TooltipManager>();
		tooltip.title_label = SceneBuilder.Label(tooltip_go, "Title", "");
		tooltip.price_label = SceneBuilder.Label(tooltip_go, "Price", "");
		tooltip.description_label = SceneBuilder.Label(tooltip_go, "Description", "");
		tooltip.cash_icon_go = SceneBuilder.Sprite(tooltip_go, "CashIcon", "cash_icon").gameObject;
		tooltip.coin_icon_go = SceneBuilder.Sprite(tooltip_go, "CoinIcon", "coin_icon").gameObject;
		return tooltip_go;
	}

	// An arrow of the wild-cards pop-up: a button with its background.
	static GameObject WildScrollButton(GameObject panel, string name)
	{
		ClickSender button = SceneBuilder.Button(panel, name);
		// Each arrow is a ClickSender button with a WildScrollButton holding its background
		// sprite.
		button.gameObject.AddComponent<WildScrollButton>().background = SceneBuilder.Sprite(button.gameObject, "Background", "wild_scroll");
		return button.gameObject;
	}

	// A slot for the open card: its save-card button and its lock (blitz).
	static Slot Slot(GameObject deck_go, string name)
	{
		// The save-card button and the lock are children of the slot, so they move with it.
		Slot slot = SceneBuilder.Add<Slot>(deck_go, name);
		slot.save_card_btn = SceneBuilder.Button(slot.gameObject, "SaveCard").gameObject;
		slot.slot_lock = SceneBuilder.Sprite(slot.gameObject, "Lock", "slot_lock").gameObject;
		return slot;
	}

	/// <summary>
	/// This is used for the joker count and for each HUD booster's count. Its label is the only
	/// field QuantityField needs.
	/// </summary>
	static QuantityField Quantity(GameObject parent)
	{
		QuantityField quantity = SceneBuilder.Add<QuantityField>(parent, "Quantity");
		quantity.label = SceneBuilder.Label(quantity.gameObject, "Label", "");
		return quantity;
	}

	// A HUD booster button: its icon, particles, highlight and quantity, and its price tip.
	static GameObject Booster(GameObject hud_go, string name, GameObject tip_pf)
	{
		// The button gets its OnDemandBooster and four children, and the shared price tip, so
		// every booster is built the same way.
		ClickSender button = SceneBuilder.Button(hud_go, name);
		OnDemandBooster booster = button.gameObject.AddComponent<OnDemandBooster>();
		booster.tip_pf = tip_pf;
		booster.icon = SceneBuilder.Sprite(button.gameObject, "Icon", "");
		booster.particles = SceneBuilder.Sprite(button.gameObject, "Particles", "particles");
		booster.highlight = SceneBuilder.Sprite(button.gameObject, "Highlight", "booster_highlight");
		booster.quantity_field_go = Quantity(button.gameObject).gameObject;
		return button.gameObject;
	}

	static GameObject IncidentalBoosterIcon(GameObject parent, string name)
	{
		GameObject icon_go = SceneBuilder.Add(parent, name);
		// Each icon gets its own UIPanel. IBIcon's ring sprite shows the time left by its fill.
		icon_go.AddComponent<UIPanel>();
		icon_go.AddComponent<IBIcon>().ring = SceneBuilder.Sprite(icon_go, "Ring", "ib_ring");
		return icon_go;
	}

	// A task icon: its symbol, its completed and failed signs, and its label; a button where the player clicks it for its hint.
	public static GameObject TaskIcon(GameObject parent, string name, bool button)
	{
		GameObject icon_go = button ? SceneBuilder.Button(parent, name).gameObject : SceneBuilder.Add(parent, name);
		TaskIcon icon = icon_go.AddComponent<TaskIcon>();
		icon.task_symbol = SceneBuilder.Sprite(icon_go, "Symbol", name.ToLower()).gameObject;
		icon.completed_sign = SceneBuilder.Sprite(icon_go, "Completed", "task_completed").gameObject;
		icon.failed_sign = SceneBuilder.Sprite(icon_go, "Failed", "task_failed").gameObject;
		icon.label_txt = SceneBuilder.Label(icon_go, "Value", "").gameObject;
		return icon_go;
	}

	static GameObject Hint(GameObject parent, string name)
	{
		// The hint's label is filled by TaskHint.SetLabel.
		TaskHint hint = SceneBuilder.Add<TaskHint>(parent, name);
		hint.label = SceneBuilder.Label(hint.gameObject, "Label", "");
		return hint.gameObject;
	}

	// The pop-up controller, its waiting veil and the level's panels, inactive until shown.
	static PopUpsControllerGame PopUps(GameObject root, GameObject card_pf)
	{
		// The panels below are inactive children of this controller. ShowPanel finds them by these
		// exact names with transform.Find, so renaming a panel breaks the lookups made with its
		// name.
		PopUpsControllerGame pop_ups_controller = SceneBuilder.PopUpsController<PopUpsControllerGame>(root, "Pop Ups Controller");
		// the level switches the veil on as it starts (Game.cs) and uses only its spinner: no black back
		Object.Destroy(pop_ups_controller.waiting.back);
		// Destroy takes effect at the end of the frame, so the field is cleared now. That way
		// nothing reads the doomed object afterwards.
		pop_ups_controller.waiting.back = null;
		GameObject pop_ups = pop_ups_controller.gameObject;

		Tutorial tutorial = SceneBuilder.AddInactive(pop_ups, "tutorial").AddComponent<Tutorial>();
		tutorial.pop_ups_controller_go = pop_ups;
		tutorial.label_txt = SceneBuilder.Label(tutorial.gameObject, "Title", "").gameObject;
		tutorial.tut_1_txt_go = SceneBuilder.Label(tutorial.gameObject, "Text1", "").gameObject;
		tutorial.tut_2_txt_go = SceneBuilder.Label(tutorial.gameObject, "Text2", "").gameObject;
		tutorial.tut_3_txt_go = SceneBuilder.Label(tutorial.gameObject, "Text3", "").gameObject;
		tutorial.arrow_go = SceneBuilder.Sprite(tutorial.gameObject, "Arrow", "tutorial_arrow").gameObject;
		tutorial.cardContainer = SceneBuilder.Add(tutorial.gameObject, "Card");
		tutorial.cardPrefab = card_pf;
		tutorial.close_btn = SceneBuilder.Button(tutorial.gameObject, "Close").gameObject;
		tutorial.play_btn = SceneBuilder.Button(tutorial.gameObject, "Play").gameObject;

		GameObject task_panel_go = SceneBuilder.AddInactive(pop_ups, "task_panel");
		// PanelPositionInit is added disabled so that it doesn't scale the children when the scene
		// wakes. It multiplies the children's positions by dialogsMulty only once it is enabled,
		// and never again after that.
		task_panel_go.AddComponent<PanelPositionInit>().enabled = false;
		TaskPanel task_panel = task_panel_go.AddComponent<TaskPanel>();
		task_panel.pop_ups_controller_go = pop_ups;
		task_panel.task_bg_go = SceneBuilder.Sprite(task_panel_go, "Background", "task_bg").gameObject;
		task_panel.bg_full = SceneBuilder.Sprite(task_panel_go, "BackgroundFull", "black");
		task_panel.man_head_go = SceneBuilder.Sprite(task_panel_go, "ManHead", "man_head").gameObject;
		task_panel.man_body_go = SceneBuilder.Sprite(task_panel_go, "ManBody", "man_body").gameObject;
		task_panel.info_1_go = SceneBuilder.AddInactive(task_panel_go, "Info1").AddComponent<UILabel>().gameObject;
		task_panel.info_2_go = SceneBuilder.AddInactive(task_panel_go, "Info2").AddComponent<UILabel>().gameObject;
		task_panel.info_3_go = SceneBuilder.AddInactive(task_panel_go, "Info3").AddComponent<UILabel>().gameObject;
		task_panel.info_4_go = SceneBuilder.AddInactive(task_panel_go, "Info4").AddComponent<UILabel>().gameObject;
		task_panel.t_goal_go = TaskIcon(task_panel_go, "TaskGoal", false);
		task_panel.t_deck_go = TaskIcon(task_panel_go, "TaskCardsDeck", false);
		task_panel.t_time_go = TaskIcon(task_panel_go, "TaskTime", false);
		task_panel.t_table_go = TaskIcon(task_panel_go, "TaskCardsTable", false);
		task_panel.t_streak_go = TaskIcon(task_panel_go, "TaskStreak", false);
		task_panel.t_no_joker_go = TaskIcon(task_panel_go, "TaskNoJoker", false);
		// The panel's six task icons start hidden, while the panel itself is already inactive.
		foreach (GameObject icon in new GameObject[] { task_panel.t_goal_go, task_panel.t_deck_go, task_panel.t_time_go, task_panel.t_table_go, task_panel.t_streak_go, task_panel.t_no_joker_go })
		{
			icon.SetActive(false);
		}
		task_panel.play_btn_go = SceneBuilder.Button(task_panel_go, "Play").gameObject;

		// "end_booster" is the id that PopUpsControllerGame.ShowPanel(GameEventArgs) checks. It
		// then fetches EndBoosterPopUp from this object to dress it, so the component must stay on
		// this object.
		GameObject end_booster_go = SceneBuilder.AddInactive(pop_ups, "end_booster");
		end_booster_go.AddComponent<RemoteManager>();
		EndBoosterPopUp end_booster = end_booster_go.AddComponent<EndBoosterPopUp>();
		end_booster.pop_ups_controller_go = pop_ups;
		end_booster.label_txt_go = SceneBuilder.Label(end_booster_go, "Title", "").gameObject;
		end_booster.description_txt_go = SceneBuilder.Label(end_booster_go, "Description", "").gameObject;
		end_booster.close_btn_go = SceneBuilder.Button(end_booster_go, "Close").gameObject;
		ClickSender buy = SceneBuilder.Button(end_booster_go, "Buy");
		// The price label is a child of the Buy button, set as the ClickSender's second label.
		buy.label_2_go = SceneBuilder.Label(buy.gameObject, "Price", "").gameObject;
		end_booster.buy_btn_go = buy.gameObject;
		end_booster.exit_btn_go = SceneBuilder.Button(end_booster_go, "Exit").gameObject;

		ExitGame exit_game = SceneBuilder.AddInactive(pop_ups, "exit_game").AddComponent<ExitGame>();
		exit_game.pop_ups_controller_go = pop_ups;
		exit_game.label_txt = SceneBuilder.Label(exit_game.gameObject, "Title", "").gameObject;
		exit_game.description_txt_go = SceneBuilder.Label(exit_game.gameObject, "Description", "").gameObject;
		exit_game.close_btn = SceneBuilder.Button(exit_game.gameObject, "Close").gameObject;
		exit_game.resume_btn = SceneBuilder.Button(exit_game.gameObject, "Resume").gameObject;
		exit_game.exit_btn = SceneBuilder.Button(exit_game.gameObject, "Exit").gameObject;

		// "completed" and "game_over" share one layout and differ only by name.
		ResultPanel(pop_ups, "completed");
		ResultPanel(pop_ups, "game_over");
		// "friendpassed" is a panel the base ShowPanel can open from a click event, handing the
		// event to it through SetEvent.
		FriendPassed friend_passed = SceneBuilder.AddInactive(pop_ups, "friendpassed").AddComponent<FriendPassed>();
		friend_passed.pop_ups_controller_go = pop_ups;
		friend_passed.name_label = SceneBuilder.Label(friend_passed.gameObject, "Name", "");
		friend_passed.avatar = SceneBuilder.Add<UITexture>(friend_passed.gameObject, "Avatar");
		friend_passed.share_btn = SceneBuilder.Button(friend_passed.gameObject, "Share").gameObject;
		friend_passed.close_btn = SceneBuilder.Button(friend_passed.gameObject, "Close").gameObject;
		SceneBuilder.BuyCash(pop_ups);
		// The "connection_problem" panel is the one that failure handlers open by name through
		// AppConfig's controller, for example when WildCardsCubby's request fails.
		SceneBuilder.ConnectionProblem(pop_ups);
		return pop_ups_controller;
	}

	// "completed" and "game_over": the level, the stars, the score and coins, the task rows, the friends list and the two buttons.
	static void ResultPanel(GameObject pop_ups, string name)
	{
		Result result = SceneBuilder.AddInactive(pop_ups, name).AddComponent<Result>();
		result.pop_ups_controller_go = pop_ups;
		result.title_label = SceneBuilder.Label(result.gameObject, "Title", "");
		result.star_1_go = SceneBuilder.Sprite(result.gameObject, "Star1", "star").gameObject;
		result.star_2_go = SceneBuilder.Sprite(result.gameObject, "Star2", "star").gameObject;
		result.star_3_go = SceneBuilder.Sprite(result.gameObject, "Star3", "star").gameObject;
		result.score_value = SceneBuilder.Label(result.gameObject, "Score", "");
		result.coins_value = SceneBuilder.Label(result.gameObject, "Coins", "");
		// The result panel always has four task rows, named Task1 to Task4.
		result.tasks = new TaskResult[4];
		for (int i = 0; i < result.tasks.Length; i++)
		{
			TaskResult task = SceneBuilder.Add<TaskResult>(result.gameObject, "Task" + (i + 1));
			task.succesSign = SceneBuilder.Sprite(task.gameObject, "Success", "task_completed");
			task.failSign = SceneBuilder.Sprite(task.gameObject, "Fail", "task_failed");
			task.description = SceneBuilder.Label(task.gameObject, "Description", "");
			result.tasks[i] = task;
		}
		result.friends_list_go = SceneBuilder.FriendsList(result.gameObject).gameObject;
		ClickSender close = SceneBuilder.Button(result.gameObject, "Close");
		// Each button's background is set as its colliding_sprite: "btn_close" for Close and
		// "btn_green" for Play.
		close.colliding_sprite = SceneBuilder.Sprite(close.gameObject, "Background", "btn_close").gameObject;
		result.close_btn = close.gameObject;
		ClickSender play = SceneBuilder.Button(result.gameObject, "Play");
		play.colliding_sprite = SceneBuilder.Sprite(play.gameObject, "Background", "btn_green").gameObject;
		result.play_btn = play.gameObject;
	}
}
