/*
 * Builds the map scene's object tree in code and wires every script field by hand. Setup makes the
 * root, the pop-ups, the map panel with Intro and its prefabs, the HUD and the settings, and
 * activates the root only at the end. Each helper creates one part, attaches its script, fills the
 * script's fields with child labels, sprites and buttons, and returns the script or object for the
 * caller to store. No state is held between calls: the pop-up controller, the pop-ups object, the
 * shared tip prefab and the three placeholder sub-prefabs are passed as arguments. The order
 * matters: the pop-ups must exist before any button subscribes to ShowPanel, and each settings
 * label is looked up only after its button has made it.
 */
using UnityEngine;

// The "MapScene" scene: the "Map panel" (Intro) with its textures, levels, chests and gates containers and the more-levels sign; the HUD
// with coins, cash and lives (each opening its shop), the lives' timer and the gifts button; the settings buttons; the "Pop ups panel"
// with the map's pop-ups; and the prefabs that Intro adds (placeholders, a pack of 11, a chest, the flying coin and cash, the balloon),
// under an inactive holder.
public static class MapScene
{
	/// <summary>
	/// Setup is the only public member. It builds the whole hierarchy in one pass and finishes by
	/// activating the root.
	/// </summary>
	public static void Setup()
	{
		// built inactive, so that each script wakes with its fields set, as a loaded scene's do
		GameObject root = SceneBuilder.AddInactive(null, "UI Root (2D)");
		root.AddComponent<UIRoot>();
		root.AddComponent<Console>();
		// Created with a null parent, outside the root, so the root.SetActive(true) at the end
		// does not change this holder or the prefab templates under it.
		GameObject prefabs = SceneBuilder.AddInactive(null, "Prefabs");

		// The pop-ups come first because the HUD's shop and gifts buttons below subscribe to this
		// controller's ShowPanel. Intro and Settings also need its GameObject.
		PopUpsController pop_ups_controller = PopUps(root);
		GameObject pop_ups = pop_ups_controller.gameObject;

		GameObject map_go = SceneBuilder.Add(root, "Map panel");
		map_go.AddComponent<RemoteManager>();
		Intro intro = map_go.AddComponent<Intro>();
		// Intro is given the controller's GameObject, not the PopUpsController component.
		intro.pop_ups_controller = pop_ups;
		intro.texture_container = SceneBuilder.Add<BoxCollider>(map_go, "Textures").gameObject;
		intro.levelsContainer = SceneBuilder.Add(map_go, "Levels").transform;
		intro.chestsContainer = SceneBuilder.Add(map_go, "Chests").transform;
		intro.gatesContainer = SceneBuilder.Add(map_go, "Gates").transform;
		MoreLevelsManager more_levels = SceneBuilder.AddInactive(map_go, "MoreLevels").AddComponent<MoreLevelsManager>();
		more_levels.message_label = SceneBuilder.Label(more_levels.gameObject, "Message", "");
		more_levels.date_label = SceneBuilder.Label(more_levels.gameObject, "Date", "");
		intro.moreLevelsSign = more_levels.gameObject;

		// These three objects are made once and handed to every placeholder, the standalone one
		// and all eleven in the pack. As GameObject fields they are shared references, not one
		// copy per placeholder.
		GameObject arrow_pf = SceneBuilder.TutorialViewPrefab(prefabs, "tutorial_arrow");
		GameObject animation_pf = SceneBuilder.Prefab(prefabs, "placeholder_animation");
		GameObject avatar_pf = AvatarPrefab(prefabs);
		// This standalone placeholder sits under the Prefabs holder, while the pack's placeholders
		// become children of the pack prefab.
		intro.levelPlaceHolder_pf = Placeholder(prefabs, "level", arrow_pf, animation_pf, avatar_pf).gameObject;
		GameObject pack_pf = SceneBuilder.Prefab(prefabs, "placeholders_pack");
		PlaceholdersPackManager pack = pack_pf.AddComponent<PlaceholdersPackManager>();
		// The array has a fixed size of 11. The loop below fills each index with a new child of
		// the pack prefab.
		pack.levels = new LevelPlaceholder[11];
		for (int i = 0; i < pack.levels.Length; i++)
		{
			// All eleven children get the same name "level", so they are told apart only by their
			// index in pack.levels (0 to 10), not by a lookup by name.
			pack.levels[i] = Placeholder(pack_pf, "level", arrow_pf, animation_pf, avatar_pf);
			// shown by Intro when it places them; the pack's unused ones stay out of sight
			pack.levels[i].gameObject.SetActive(false);
		}
		intro.placeholdersPack_pf = pack_pf;
		GameObject chest_pf = SceneBuilder.Prefab(prefabs, "chest");
		Chest chest = chest_pf.AddComponent<Chest>();
		chest.sprite = SceneBuilder.Sprite(chest_pf, "Sprite", "chest");
		chest.label_txt = SceneBuilder.Label(chest_pf, "Label", "");
		intro.chest_pf = chest_pf;
		intro.coin_pf = Award(prefabs, "coin");
		intro.cash_pf = Award(prefabs, "cash");
		intro.baloon_pf = BaloonPrefab(prefabs);

		GameObject hud_go = SceneBuilder.Add(root, "HUD");
		HUD hud = hud_go.AddComponent<HUD>();
		hud.coins_label = SceneBuilder.Label(hud_go, "Coins", "");
		// The coins label itself gets the collider and ClickSender. Its panel id "coins" equals
		// the name of the coins panel built in PopUps.
		ShopButton(hud.coins_label.gameObject, "coins", pop_ups_controller);
		// Unlike coins and lives, the cash click goes on the CashIcon object, not on its label.
		CashIcon cash = SceneBuilder.Add<CashIcon>(hud_go, "Cash");
		cash.label = SceneBuilder.Label(cash.gameObject, "Label", "");
		ShopButton(cash.gameObject, "cash", pop_ups_controller);
		hud.lives_label = SceneBuilder.Label(hud_go, "Lives", "");
		// The id "life" equals the name of the life panel made in PopUps.
		ShopButton(hud.lives_label.gameObject, "life", pop_ups_controller);
		hud.lives_time_label = SceneBuilder.Label(hud_go, "LivesTime", "");
		ClickSender gifts = SceneBuilder.Button(hud_go, "Gifts");
		gifts.gameObject.AddComponent<GiftsButtonManager>().counter = SceneBuilder.Label(gifts.gameObject, "Counter", "");
		// The id "gifts" equals the name of the gifts panel built in PopUps. The handler is wired
		// the same way ShopButton does it.
		gifts.click_sender_event.panel_id = "gifts";
		gifts.MouseClick += pop_ups_controller.ShowPanel;
		intro.hud = hud_go;

		// Settings needs the pop-ups object for the language selector and for the language panel
		// it adds under the pop-ups.
		Settings(root, pop_ups);
		// This is the last step. Any field assigned after this call would be set only after the
		// scripts under the root had already woken.
		root.SetActive(true);
	}

	// A HUD count that opens its shop: its click event names the panel and goes to the controller's ShowPanel(ClickSenderEvent).
	static void ShopButton(GameObject go, string panel_id, PopUpsController pop_ups_controller)
	{
		// The collider lets the object receive clicks, so the ClickSender added next can raise
		// MouseClick.
		go.AddComponent<BoxCollider>();
		ClickSender click_sender = go.AddComponent<ClickSender>();
		click_sender.click_sender_event.panel_id = panel_id;
		// Each call adds one more handler. Running ShopButton twice on the same object would add a
		// second ClickSender rather than replace the first.
		click_sender.MouseClick += pop_ups_controller.ShowPanel;
	}

	// A level's placeholder: its number, background, bottom and stars, its tutorial arrow, "new" animation and avatar.
	static LevelPlaceholder Placeholder(GameObject parent, string name, GameObject arrow_pf, GameObject animation_pf, GameObject avatar_pf)
	{
		GameObject go = SceneBuilder.Add(parent, name);
		go.AddComponent<BoxCollider>();
		LevelPlaceholder placeholder = go.AddComponent<LevelPlaceholder>();
		placeholder.ui_label = SceneBuilder.Label(go, "Number", "");
		placeholder.background = SceneBuilder.Sprite(go, "Background", "level_normal");
		placeholder.bottom = SceneBuilder.Sprite(go, "Bottom", "level_normal_bottom");
		placeholder.starSprite = SceneBuilder.Sprite(go, "Stars", "");
		placeholder.arrow = arrow_pf;
		placeholder.placeholderAnimation = animation_pf;
		placeholder.avatarPlaceholder = avatar_pf;
		// The placeholder keeps its own transform in the tr field.
		placeholder.tr = go.transform;
		return placeholder;
	}

	/// <summary>
	/// Builds the avatar prefab shared by every level placeholder. The collider is stored on the
	/// avatar script as well as added to the object.
	/// </summary>
	static GameObject AvatarPrefab(GameObject prefabs)
	{
		GameObject go = SceneBuilder.Prefab(prefabs, "avatar");
		LevelPlaceholderAvatar avatar = go.AddComponent<LevelPlaceholderAvatar>();
		avatar.collider = go.AddComponent<BoxCollider>();
		avatar.avatarPhoto = SceneBuilder.Add<UITexture>(go, "Photo");
		avatar.avatarHolder = SceneBuilder.Sprite(go, "Holder", "avatar_holder");
		avatar.gift = SceneBuilder.Sprite(go, "Gift", "gift");
		// The avatar gets a 50 by 50 texture made by SceneBuilder.Texture, which is not attached
		// as a child of go.
		avatar.friendTexture = SceneBuilder.Texture("friend", 50, 50);
		return go;
	}

	// A coin or a cash note that the treasure throws and that flies to the HUD.
	static GameObject Award(GameObject prefabs, string name)
	{
		GameObject go = SceneBuilder.Prefab(prefabs, name);
		go.AddComponent<UISprite>().spriteName = name;
		// NGUI tweens play while enabled, so the tween starts disabled and moves the award only
		// once something enables it.
		go.AddComponent<TweenPosition>().enabled = false;
		go.AddComponent<BoxCollider>();
		go.AddComponent<ClickSender>();
		return go;
	}

	// The balloon that brings the player to a newly reached level, with its bubbles.
	static GameObject BaloonPrefab(GameObject prefabs)
	{
		GameObject go = SceneBuilder.Prefab(prefabs, "baloon");
		BaloonManager baloon = go.AddComponent<BaloonManager>();
		baloon.panel = go.AddComponent<UIPanel>();
		baloon.ship = SceneBuilder.Sprite(go, "Ship", "ship").gameObject;
		baloon.baloonTop = SceneBuilder.Sprite(go, "Top", "baloon_top");
		baloon.baloonScrew = SceneBuilder.Sprite(go, "Screw", "baloon_screw");
		baloon.baloonShadow = SceneBuilder.Sprite(go, "Shadow", "baloon_shadow");
		baloon.bubbleGenerator = SceneBuilder.Add<BubblesGeneratorSubmarineMap>(go, "Bubbles");
		// The bubble template goes under the Prefabs holder, not under the balloon, so it is no
		// part of the balloon's own hierarchy.
		GameObject bubble_pf = SceneBuilder.Prefab(prefabs, "bubble");
		// The same UISprite instance is both added to the bubble and stored as its bubbleSprite.
		bubble_pf.AddComponent<BubbleManagerMap>().bubbleSprite = bubble_pf.AddComponent<UISprite>();
		baloon.bubbleGenerator.bubble_pf = bubble_pf;
		return go;
	}

	// The settings: logout, like, privacy, contact us, more games, the language and its flag, the console switch.
	static void Settings(GameObject root, GameObject pop_ups)
	{
		GameObject settings = SceneBuilder.Add(root, "Settings");
		LogoutButtonManager logout = SettingsButton<LogoutButtonManager>(settings, "Logout");
		// Label looks up "Logout/Label", the child SettingsButton has just created, so every label
		// lookup has to follow the SettingsButton call for the same name.
		logout.label = Label(settings, "Logout");
		logout.go_settingsPanel = settings;
		SettingsButton<LikeButtonManager>(settings, "Like").label = Label(settings, "Like");
		SettingsButton<PrivacyButtonManager>(settings, "Privacy").label = Label(settings, "Privacy");
		SettingsButton<ContactUsButtonManager>(settings, "ContactUs").label = Label(settings, "ContactUs");
		SettingsButton<MoreGamesButtonManager>(settings, "MoreGames").label = Label(settings, "MoreGames");
		// The console switch gets the standard button and label but no label field, since
		// ConsoleSwitcher is given nothing here.
		SettingsButton<ConsoleSwitcher>(settings, "ConsoleSwitch");

		FlagButtonManager flag = SceneBuilder.Add<FlagButtonManager>(settings, "Flag");
		flag.flagTexture = SceneBuilder.Add<UITexture>(flag.gameObject, "Texture");
		// The materials are indexed in this locale order, not in the order of Flags. For example,
		// i = 1 gives materials[1] named "flag_de". Only the shader and name are set here.
		string[] locales = { "en", "de", "fr", "pt", "it", "el", "es", "tr", "sv", "nl", "nb" };
		flag.materials = new Material[locales.Length];
		for (int i = 0; i < locales.Length; i++)
		{
			flag.materials[i] = new Material(Shader.Find("Unlit/Transparent Colored"));
			flag.materials[i].name = "flag_" + locales[i];
		}

		LanguageSelector selector = SceneBuilder.Add<LanguageSelector>(settings, "Language");
		selector.pop_ups_controller_go = pop_ups;
		selector.change_lang_go = SceneBuilder.Button(selector.gameObject, "Change").gameObject;
		// Each call to Flags makes a fresh set of eleven buttons. Index 0 is belgium and index 10
		// is us, which fixes the assignments below.
		GameObject[] flags = Flags(selector.gameObject);
		selector.belgium_go = flags[0];
		selector.france_go = flags[1];
		selector.germany_go = flags[2];
		selector.greece_go = flags[3];
		selector.italy_go = flags[4];
		selector.norway_go = flags[5];
		selector.portugal_go = flags[6];
		selector.spain_go = flags[7];
		selector.sweden_go = flags[8];
		selector.turkey_go = flags[9];
		selector.us_go = flags[10];

		LanguagesPanel languages = SceneBuilder.AddInactive(pop_ups, "language").AddComponent<LanguagesPanel>();
		languages.language_selector_go = selector.gameObject;
		flags = Flags(languages.gameObject);
		languages.belgium_go = flags[0];
		languages.france_go = flags[1];
		languages.germany_go = flags[2];
		languages.greece_go = flags[3];
		languages.italy_go = flags[4];
		languages.norway_go = flags[5];
		languages.portugal_go = flags[6];
		languages.spain_go = flags[7];
		languages.sweden_go = flags[8];
		languages.turkey_go = flags[9];
		languages.us_go = flags[10];
		selector.languages_go = languages.gameObject;
	}

	/// <summary>
	/// The child object gets a collider and a child label named "Label", and only then is T added.
	/// The Component constraint is what lets AddComponent&lt;T&gt; compile, and the new T is
	/// returned.
	/// </summary>
	static T SettingsButton<T>(GameObject settings, string name) where T : Component
	{
		GameObject go = SceneBuilder.Add(settings, name);
		go.AddComponent<BoxCollider>();
		SceneBuilder.Label(go, "Label", "");
		return go.AddComponent<T>();
	}

	static UILabel Label(GameObject settings, string button)
	{
		// Transform.Find returns null when the path is missing, so GetComponent would then throw.
		// The path is the button name plus "/Label", for example "Privacy/Label".
		return settings.transform.Find(button + "/Label").GetComponent<UILabel>();
	}

	// The eleven flags, in the order belgium, france, germany, greece, italy, norway, portugal, spain, sweden, turkey, us.
	static GameObject[] Flags(GameObject parent)
	{
		string[] names = { "belgium", "france", "germany", "greece", "italy", "norway", "portugal", "spain", "sweden", "turkey", "us" };
		GameObject[] flags = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			ClickSender flag = SceneBuilder.Button(parent, names[i]);
			// Each flag's sprite name is "flag_" plus its country, for example "flag_belgium".
			flag.gameObject.AddComponent<UISprite>().spriteName = "flag_" + names[i];
			flags[i] = flag.gameObject;
		}
		return flags;
	}

	// The pop-up controller, its waiting veil and the map's panels, inactive until shown.
	static PopUpsController PopUps(GameObject root)
	{
		PopUpsController pop_ups_controller = SceneBuilder.PopUpsController<PopUpsController>(root, "Pop ups panel");
		GameObject pop_ups = pop_ups_controller.gameObject;

		// The daily bonus panel starts inactive under the pop-ups, with a RemoteManager and
		// BonusDaily on the same object.
		GameObject bonus_go = SceneBuilder.AddInactive(pop_ups, "bonus_daily");
		bonus_go.AddComponent<RemoteManager>();
		BonusDaily bonus = bonus_go.AddComponent<BonusDaily>();
		bonus.pop_ups_controller_go = pop_ups;
		bonus.label_txt_go = SceneBuilder.Label(bonus_go, "Title", "").gameObject;
		bonus.daily_bonus_txt_go = SceneBuilder.Label(bonus_go, "DailyBonus", "").gameObject;
		bonus.daily_amount_txt_go = SceneBuilder.Label(bonus_go, "Amount", "").gameObject;
		bonus.close_btn_go = SceneBuilder.Button(bonus_go, "Close").gameObject;
		ClickSender collect = SceneBuilder.Button(bonus_go, "Collect");
		// The collect button carries a second label, "Coins", stored in its ClickSender's
		// label_2_go.
		collect.label_2_go = SceneBuilder.Label(collect.gameObject, "Coins", "").gameObject;
		bonus.collect_btn_go = collect.gameObject;
		// The day number passed in is written as the slot's Day label text, so day 3 shows "3".
		bonus.slot_1_go = DailyBonusSlot(bonus_go, "Day1", 1);
		bonus.slot_2_go = DailyBonusSlot(bonus_go, "Day2", 2);
		bonus.slot_3_go = DailyBonusSlot(bonus_go, "Day3", 3);
		bonus.slot_4_go = DailyBonusSlot(bonus_go, "Day4", 4);
		bonus.slot_5_go = DailyBonusSlot(bonus_go, "Day5", 5);
		DoubleDailyBonus double_bonus = SceneBuilder.Add<DoubleDailyBonus>(bonus_go, "DoubleBonus");
		double_bonus.buy_btn_go = SceneBuilder.Button(double_bonus.gameObject, "Buy").gameObject;
		double_bonus.buy_icon_go = SceneBuilder.Sprite(double_bonus.gameObject, "BuyIcon", "cash_icon").gameObject;
		double_bonus.double_bonus_go = SceneBuilder.Sprite(double_bonus.gameObject, "Double", "double_bonus").gameObject;
		double_bonus.double_bonus_big_go = SceneBuilder.Sprite(double_bonus.gameObject, "DoubleBig", "double_bonus_big").gameObject;
		double_bonus.label_txt_1_go = SceneBuilder.Label(double_bonus.gameObject, "Text1", "").gameObject;
		double_bonus.label_txt_2_go = SceneBuilder.Label(double_bonus.gameObject, "Text2", "").gameObject;
		double_bonus.label_txt_3_go = SceneBuilder.Label(double_bonus.gameObject, "Text3", "").gameObject;
		bonus.doub_daily_go = double_bonus.gameObject;
		// This coin template is separate from Intro's coin_pf. It sits in a Prefabs holder inside
		// the bonus panel and has only a UISprite, with no tween, collider or ClickSender as Award
		// adds.
		GameObject bonus_coin_pf = SceneBuilder.Prefab(SceneBuilder.AddInactive(bonus_go, "Prefabs"), "coin");
		bonus_coin_pf.AddComponent<UISprite>().spriteName = "coin";
		bonus.coinPrefab = bonus_coin_pf;

		// One tip prefab is shared by both pre-level panels and, through BoosterSelector, by all
		// ten booster buttons, five per panel.
		GameObject tip_pf = SceneBuilder.TipPricePrefab(SceneBuilder.AddInactive(pop_ups, "Prefabs"));
		// The phone and tablet pre-level panels are built the same way and differ only in their
		// name and the tablet_mode flag.
		PreLevel(pop_ups, "pre_level_puzzle", false, tip_pf);
		PreLevel(pop_ups, "pre_level_puzzle_tablet", true, tip_pf);

		GameObject booster_go = SceneBuilder.AddInactive(pop_ups, "permanent_booster");
		booster_go.AddComponent<RemoteManager>();
		PermanentBoosterPanel booster = booster_go.AddComponent<PermanentBoosterPanel>();
		booster.pop_ups_controller = pop_ups;
		booster.label_txt = SceneBuilder.Label(booster_go, "Title", "").gameObject;
		booster.name_txt = SceneBuilder.Label(booster_go, "Name", "").gameObject;
		booster.description = SceneBuilder.Label(booster_go, "Description", "").gameObject;
		booster.price = SceneBuilder.Label(booster_go, "Price", "").gameObject;
		booster.booster_icon = SceneBuilder.Sprite(booster_go, "Icon", "");
		booster.close_btn = SceneBuilder.Button(booster_go, "Close").gameObject;
		booster.buy_btn = SceneBuilder.Button(booster_go, "Buy").gameObject;

		GameObject life_go = SceneBuilder.AddInactive(pop_ups, "life");
		// The life and coins shops use RemoteManagerSimple, while the bonus, booster and pre-level
		// panels use RemoteManager.
		life_go.AddComponent<RemoteManagerSimple>();
		BuyLife life = life_go.AddComponent<BuyLife>();
		life.pop_ups_controller = pop_ups;
		life.label_txt = SceneBuilder.Label(life_go, "Title", "").gameObject;
		life.close_btn = SceneBuilder.Button(life_go, "Close").gameObject;
		life.buy_btn = SceneBuilder.Button(life_go, "Buy").gameObject;
		life.slot_1_btn = BuyLifeSlot(life_go, "Slot1");
		life.slot_2_btn = BuyLifeSlot(life_go, "Slot2");
		life.slot_3_btn = BuyLifeSlot(life_go, "Slot3");
		life.slot_4_btn = BuyLifeSlot(life_go, "Slot4");

		SceneBuilder.BuyCash(pop_ups);
		GameObject coins_go = SceneBuilder.AddInactive(pop_ups, "coins");
		coins_go.AddComponent<RemoteManagerSimple>();
		BuyCoins coins = coins_go.AddComponent<BuyCoins>();
		coins.pop_ups_controller = pop_ups;
		coins.label_txt = SceneBuilder.Label(coins_go, "Title", "").gameObject;
		coins.close_btn = SceneBuilder.Button(coins_go, "Close").gameObject;
		coins.buy_btn = SceneBuilder.Button(coins_go, "Buy").gameObject;
		// The coin shop uses SceneBuilder.BuySlot for its five rows, while the life shop uses the
		// local BuyLifeSlot for its four.
		coins.slot_1_btn = SceneBuilder.BuySlot(coins_go, "Slot1");
		coins.slot_2_btn = SceneBuilder.BuySlot(coins_go, "Slot2");
		coins.slot_3_btn = SceneBuilder.BuySlot(coins_go, "Slot3");
		coins.slot_4_btn = SceneBuilder.BuySlot(coins_go, "Slot4");
		coins.slot_5_btn = SceneBuilder.BuySlot(coins_go, "Slot5");

		Gifts gifts = SceneBuilder.AddInactive(pop_ups, "gifts").AddComponent<Gifts>();
		gifts.close_btn = SceneBuilder.Button(gifts.gameObject, "Close").gameObject;
		gifts.grid = SceneBuilder.Add<UIGrid>(gifts.gameObject, "Grid");
		GiftGiveTab give_tab = SceneBuilder.Add<GiftGiveTab>(gifts.gameObject, "GiveTab");
		// The give tab's sprite array has exactly one entry, the "Life" sprite.
		give_tab.sprites = new UISprite[] { SceneBuilder.Sprite(give_tab.gameObject, "Life", "life_1") };
		gifts.gift_slot_pf = GiftSlotPrefab(SceneBuilder.AddInactive(gifts.gameObject, "Prefabs"));

		SceneBuilder.ConnectionProblem(pop_ups);
		// opened by the code, its script is not in the repository
		SceneBuilder.AddInactive(pop_ups, "unlock_area");
		// Both messages are built the same way and differ only in their names.
		SimpleMessage(pop_ups, "simple_message");
		SimpleMessage(pop_ups, "facebook_login");
		return pop_ups_controller;
	}

	// A plain pop-up: its close button calls the panel's OnClickClose, as NGUI's button message does.
	static void SimpleMessage(GameObject pop_ups, string name)
	{
		GameObject go = SceneBuilder.AddInactive(pop_ups, name);
		go.AddComponent<SimpleMessage>();
		UIButtonMessage close = SceneBuilder.Add<UIButtonMessage>(go, "Close");
		// Without this collider the close button would receive no click, so UIButtonMessage would
		// never call OnClickClose.
		close.gameObject.AddComponent<BoxCollider>();
		close.target = go;
		close.functionName = "OnClickClose";
	}

	// The pre-level pop-up: the level, five booster buttons, the chosen boosters' slots, the booster tutorial and the friends list.
	static void PreLevel(GameObject pop_ups, string name, bool tablet_mode, GameObject tip_pf)
	{
		GameObject go = SceneBuilder.AddInactive(pop_ups, name);
		go.AddComponent<RemoteManager>();
		PreLevelPuzzle pre_level = go.AddComponent<PreLevelPuzzle>();
		pre_level.pop_ups_controller = pop_ups;
		pre_level.tablet_mode = tablet_mode;
		pre_level.label_txt = SceneBuilder.Label(go, "Title", "");
		pre_level.close_btn = SceneBuilder.Button(go, "Close").gameObject;
		pre_level.play_btn = SceneBuilder.Button(go, "Play").gameObject;
		pre_level.booster_1 = BoosterSelector(go, "Booster1", tip_pf);
		pre_level.booster_2 = BoosterSelector(go, "Booster2", tip_pf);
		pre_level.booster_3 = BoosterSelector(go, "Booster3", tip_pf);
		pre_level.booster_4 = BoosterSelector(go, "Booster4", tip_pf);
		pre_level.booster_5 = BoosterSelector(go, "Booster5", tip_pf);
		// There are five slots, named "Slot" plus i + 1, so i = 0 gives "Slot1" and i = 4 gives
		// "Slot5".
		pre_level.booster_slots = new BoosterSlot[5];
		for (int i = 0; i < pre_level.booster_slots.Length; i++)
		{
			BoosterSlot slot = SceneBuilder.Add<BoosterSlot>(go, "Slot" + (i + 1));
			slot.backgroundSprite = SceneBuilder.Sprite(slot.gameObject, "Background", "booster_slot_bg");
			slot.boosterIcon = SceneBuilder.Sprite(slot.gameObject, "Icon", "");
			slot.quantity = SceneBuilder.Label(slot.gameObject, "Quantity", "");
			pre_level.booster_slots[i] = slot;
		}

		// The tutorial starts inactive with its own collider, and all its parts below are made
		// inside it.
		GameObject tutorial_go = SceneBuilder.AddInactive(go, "Tutorial");
		tutorial_go.AddComponent<BoxCollider>();
		PreLevelTutorialPanelManager tutorial = tutorial_go.AddComponent<PreLevelTutorialPanelManager>();
		tutorial.preLevelPanel = pre_level;
		tutorial.arrow = SceneBuilder.AddInactive(tutorial_go, "Arrow").AddComponent<UISprite>().transform;
		// The arrow field holds only the Transform, so the sprite is fetched back from it to set
		// its name.
		tutorial.arrow.GetComponent<UISprite>().spriteName = "tutorial_arrow";
		tutorial.textPanel = SceneBuilder.TutorialText(tutorial_go);
		tutorial.tutorialCircle = SceneBuilder.AddInactive(tutorial_go, "Circle").AddComponent<TutorialCircleManager>();
		tutorial.tutorialCircle.gameObject.AddComponent<BoxCollider>();
		tutorial.tutorialCircle.gameObject.AddComponent<UISprite>().spriteName = "tutorial_circle";
		tutorial.tutorialCircle.panelManager = tutorial;
		tutorial.tutorialBoxes = SceneBuilder.AddInactive(tutorial_go, "Boxes").AddComponent<TutorialBoxesManager>();
		tutorial.tutorialBoxes.gameObject.AddComponent<BoxCollider>();
		tutorial.tutorialBoxes.box1 = SceneBuilder.Add<MeshRenderer>(tutorial.tutorialBoxes.gameObject, "Box");
		tutorial.tutorialBoxes.box2 = SceneBuilder.Add<MeshRenderer>(tutorial.tutorialBoxes.gameObject, "Box2");
		tutorial.tutorialBoxes.panelManager = tutorial;
		pre_level.tutorial = tutorial;

		SceneBuilder.FriendsList(go);
	}

	// A booster button: its icon, coin icon and price, its owned quantity and its chosen look; holding it shows its tip.
	static BoosterSelector BoosterSelector(GameObject panel, string name, GameObject tip_pf)
	{
		ClickSender button = SceneBuilder.Button(panel, name);
		// The BoosterSelector goes on the ClickSender's own object, so clicks and booster state
		// share one GameObject.
		BoosterSelector booster = button.gameObject.AddComponent<BoosterSelector>();
		booster.tip_pf = tip_pf;
		booster.bg = SceneBuilder.Sprite(button.gameObject, "Background", "pre_level_booster_bg").gameObject;
		booster.box_bg = SceneBuilder.Sprite(button.gameObject, "Box", "pre_level_box");
		booster.selected_bg = SceneBuilder.Sprite(button.gameObject, "Selected", "pre_level_selected");
		booster.booster_icon = SceneBuilder.Sprite(button.gameObject, "Icon", "");
		booster.booster_plus_2 = SceneBuilder.Sprite(button.gameObject, "Plus2", "pre_level_plus_2");
		booster.coin_icon = SceneBuilder.Sprite(button.gameObject, "CoinIcon", "coin_icon");
		booster.label = SceneBuilder.Label(button.gameObject, "Price", "");
		// Unlike label, which holds the UILabel, the quantity field holds the label's GameObject.
		booster.qty_txt_go = SceneBuilder.Label(button.gameObject, "Quantity", "").gameObject;
		return booster;
	}

	// A gift's row: the sender's avatar and name, the gift's icon and title, its cooldown, and the accept button.
	static GameObject GiftSlotPrefab(GameObject prefabs)
	{
		GameObject go = SceneBuilder.Prefab(prefabs, "gift");
		PanelPositionInit panel_init = go.AddComponent<PanelPositionInit>();
		// The PanelPositionInit starts disabled, and the slot keeps a reference to it in
		// panelInit.
		panel_init.enabled = false;
		GiftSlot slot = go.AddComponent<GiftSlot>();
		slot.panelInit = panel_init;
		slot.avatar = SceneBuilder.Add<UITexture>(go, "Avatar");
		slot.icon = SceneBuilder.Sprite(go, "Icon", "");
		slot.arrow = SceneBuilder.Sprite(go, "Arrow", "gift_arrow");
		slot.title_txt = SceneBuilder.Label(go, "Title", "");
		slot.info_txt = SceneBuilder.Label(go, "From", "");
		slot.time_txt = SceneBuilder.Label(go, "Time", "");
		ClickSender accept = SceneBuilder.Button(go, "Accept");
		// The accept button's colliding_sprite is the GameObject of its green background sprite.
		accept.colliding_sprite = SceneBuilder.Sprite(accept.gameObject, "Background", "btn_green").gameObject;
		slot.accept_btn_go = accept.gameObject;
		return go;
	}

	// A day of the daily bonus: its border, back and coin, and its labels.
	static GameObject DailyBonusSlot(GameObject panel, string name, int day)
	{
		GameObject go = SceneBuilder.Add(panel, name);
		// Each day slot is its own UIPanel, with a DailyBonusSlot on the same object.
		go.AddComponent<UIPanel>();
		DailyBonusSlot slot = go.AddComponent<DailyBonusSlot>();
		slot.border = SceneBuilder.Sprite(go, "Border", "pre_level_img_bg");
		slot.back = SceneBuilder.Sprite(go, "Back", "gift_slot_bg");
		slot.coin = SceneBuilder.Sprite(go, "Coin", "coin");
		slot.label_1_txt_go = SceneBuilder.Label(go, "Day", day.ToString()).gameObject;
		slot.label_3_txt_go = SceneBuilder.Label(go, "Amount", "").gameObject;
		return go;
	}

	// A row of the life shop: a button with a checkbox, its text, price, background and icon.
	static GameObject BuyLifeSlot(GameObject panel, string name)
	{
		// The row comes from SceneBuilder.ShopSlot. The BuyLifeSlot script and its info, price,
		// background and icon are added on top of that row.
		GameObject go = SceneBuilder.ShopSlot(panel, name);
		BuyLifeSlot slot = go.AddComponent<BuyLifeSlot>();
		slot.info = SceneBuilder.Label(go, "Info", "").gameObject;
		slot.price = SceneBuilder.Label(go, "Price", "").gameObject;
		slot.background = SceneBuilder.Sprite(go, "Background", "shop_slot_bg");
		slot.icon = SceneBuilder.Sprite(go, "Icon", "");
		return go;
	}
}
