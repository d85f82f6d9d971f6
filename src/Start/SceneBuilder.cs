using UnityEngine;

// What the scene setups share: children named as the scripts look them up, labels, buttons and blank art.
public static class SceneBuilder
{
	/// <summary>
	/// A new active object, named as the scripts look it up. With a null parent it sits at the
	/// scene's top level.
	/// </summary>
	public static GameObject Add(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		// A fresh object every call, so a repeated name gives a second child rather than reusing
		// the first.
		return Add(parent, name).AddComponent<T>();
	}

	// An object that its scripts show later: its components wake when it becomes active.
	public static GameObject AddInactive(GameObject parent, string name)
	{
		GameObject go = Add(parent, name);
		// Deactivated before any component is added, so the Awake and OnEnable of components added
		// later wait until it is shown. Its children are inactive in the hierarchy too.
		go.SetActive(false);
		return go;
	}

	// A prefab: a template kept under an inactive holder, so that it never wakes; Instantiate and NGUITools.AddChild clone it active.
	public static GameObject Prefab(GameObject holder, string name)
	{
		// This only adds an object. It stays asleep only under an inactive holder; under a null or
		// active one it would wake like any other object.
		return Add(holder, name);
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string sprite_name)
	{
		UISprite sprite = Add<UISprite>(parent, name);
		sprite.spriteName = sprite_name;
		return sprite;
	}

	// A button as NGUI's camera clicks it: a collider, a ClickSender and its label.
	public static ClickSender Button(GameObject parent, string name)
	{
		GameObject go = Add(parent, name);
		go.AddComponent<BoxCollider>();
		ClickSender click_sender = go.AddComponent<ClickSender>();
		// An empty "Label" child. Shop rows from ShopSlot have none.
		click_sender.label_go = Label(go, "Label", "").gameObject;
		return click_sender;
	}

	// A scene's pop-up controller with its sound and its waiting veil; the panels go under it, inactive.
	public static T PopUpsController<T>(GameObject root, string name) where T : PopUpsControllerBase
	{
		GameObject pop_ups = Add(root, name);
		T pop_ups_controller = pop_ups.AddComponent<T>();
		// Audio_Source is an AudioSource on the controller's own object.
		pop_ups_controller.Audio_Source = pop_ups.AddComponent<AudioSource>();
		// The waiting veil starts inactive, with a "black" back sprite.
		WaitingManager waiting = AddInactive(pop_ups, "Waiting").AddComponent<WaitingManager>();
		waiting.back = Sprite(waiting.gameObject, "Back", "black").gameObject;
		pop_ups_controller.waiting = waiting;
		return pop_ups_controller;
	}

	// A tutorial's title and description on their background (TutorialTextPanelManager).
	public static TutorialTextPanelManager TutorialText(GameObject tutorial_go)
	{
		TutorialTextPanelManager text = Add<TutorialTextPanelManager>(tutorial_go, "Text");
		text.title = Label(text.gameObject, "Title", "");
		text.description = Label(text.gameObject, "Description", "");
		text.background = Sprite(text.gameObject, "Background", "tutorial_text_bg");
		return text;
	}

	// A booster's price tip (TipPrice): its title, price, description and coin or cash icon.
	public static GameObject TipPricePrefab(GameObject prefabs)
	{
		GameObject tip_go = Prefab(prefabs, "tip_price");
		TipPrice tip = tip_go.AddComponent<TipPrice>();
		tip.title_go = Label(tip_go, "Title", "").gameObject;
		tip.price_go = Label(tip_go, "Price", "").gameObject;
		tip.description_go = Label(tip_go, "Description", "").gameObject;
		tip.bg_go = Sprite(tip_go, "Background", "tip_bg").gameObject;
		tip.cash_icon_go = Sprite(tip_go, "CashIcon", "cash_icon").gameObject;
		tip.coin_icon_go = Sprite(tip_go, "CoinIcon", "coin_icon").gameObject;
		return tip_go;
	}

	// A tutorial step's arrow and text (TutorialView).
	public static GameObject TutorialViewPrefab(GameObject prefabs, string name)
	{
		GameObject view_go = Prefab(prefabs, name);
		TutorialView view = view_go.AddComponent<TutorialView>();
		view.bg_go = Sprite(view_go, "Background", "tutorial_bg").gameObject;
		view.bg_decor_top = Sprite(view_go, "DecorTop", "tutorial_decor");
		view.bg_decor_bottom = Sprite(view_go, "DecorBottom", "tutorial_decor");
		view.arrow_go = Sprite(view_go, "Arrow", "tutorial_arrow").gameObject;
		view.arrow_2_go = Sprite(view_go, "Arrow2", "tutorial_arrow").gameObject;
		view.label_go = Label(view_go, "Label", "").gameObject;
		return view_go;
	}

	// The friends' best scores on the level (FriendsList) in six slots: avatar, place, name and score, heart and plus.
	public static FriendsList FriendsList(GameObject parent)
	{
		GameObject go = Add(parent, "FriendsList");
		go.AddComponent<UIPanel>();
		FriendsList list = go.AddComponent<FriendsList>();
		list.topScores = Label(go, "Top", "");
		GameObject[] slots = new GameObject[6];
		for (int i = 0; i < slots.Length; i++)
		{
			// Slots are named Friend1 to Friend6 from i + 1, and slots[0], Friend1, becomes
			// slot_1.
			GameObject slot_go = Button(go, "Friend" + (i + 1)).gameObject;
			// Each slot is a Button with its own UIPanel.
			slot_go.AddComponent<UIPanel>();
			FriendSlot slot = slot_go.AddComponent<FriendSlot>();
			slot.avatar = Add<UITexture>(slot_go, "Avatar");
			// Two new 50 by 50 textures per slot, twelve for the list.
			slot.def_avatar = Texture("def_avatar", 50, 50);
			slot.friendTexture = Texture("friend", 50, 50);
			slot.number_holder = Sprite(slot_go, "NumberHolder", "number_holder");
			slot.number_txt_go = Label(slot_go, "Number", "").gameObject;
			slot.up_txt_go = Label(slot_go, "Name", "").gameObject;
			slot.down_txt_go = Label(slot_go, "Score", "").gameObject;
			slot.heart = Sprite(slot_go, "Heart", "heart");
			slot.plus = Sprite(slot_go, "Plus", "plus");
			slots[i] = slot_go;
		}
		list.slot_1 = slots[0];
		list.slot_2 = slots[1];
		list.slot_3 = slots[2];
		list.slot_4 = slots[3];
		list.slot_5 = slots[4];
		list.slot_6 = slots[5];
		return list;
	}

	// The "connection_problem" pop-up that every scene's controller shows on a failed call.
	public static ConnectionProblemPanel ConnectionProblem(GameObject pop_ups)
	{
		ConnectionProblemPanel connection_problem = AddInactive(pop_ups, "connection_problem").AddComponent<ConnectionProblemPanel>();
		connection_problem.pop_ups_controller = pop_ups;
		connection_problem.title = Label(connection_problem.gameObject, "Title", "");
		connection_problem.description = Label(connection_problem.gameObject, "Description", "");
		connection_problem.reload_btn = Button(connection_problem.gameObject, "Reload").gameObject;
		connection_problem.close_btn = Button(connection_problem.gameObject, "Close").gameObject;
		return connection_problem;
	}

	// The "cash" shop pop-up: five package slots, Buy and close.
	public static BuyCash BuyCash(GameObject pop_ups)
	{
		GameObject panel = AddInactive(pop_ups, "cash");
		panel.AddComponent<RemoteManagerSimple>();
		BuyCash buy_cash = panel.AddComponent<BuyCash>();
		buy_cash.pop_ups_controller = pop_ups;
		buy_cash.label_txt = Label(panel, "Title", "").gameObject;
		buy_cash.close_btn = Button(panel, "Close").gameObject;
		buy_cash.buy_btn = Button(panel, "Buy").gameObject;
		buy_cash.slot_1_btn = BuySlot(panel, "Slot1");
		buy_cash.slot_2_btn = BuySlot(panel, "Slot2");
		buy_cash.slot_3_btn = BuySlot(panel, "Slot3");
		buy_cash.slot_4_btn = BuySlot(panel, "Slot4");
		buy_cash.slot_5_btn = BuySlot(panel, "Slot5");
		return buy_cash;
	}

	// A shop's package row: a button with a checkbox, the package's text and price, and its coin or cash icon.
	public static GameObject BuySlot(GameObject panel, string name)
	{
		GameObject slot_go = ShopSlot(panel, name);
		BuySlot slot = slot_go.AddComponent<BuySlot>();
		slot.info = Label(slot_go, "Info", "").gameObject;
		slot.price = Label(slot_go, "Price", "").gameObject;
		// Every row gets both icons.
		slot.coin_icon = Sprite(slot_go, "CoinIcon", "coin_icon").gameObject;
		slot.cash_icon = Sprite(slot_go, "CashIcon", "cash_icon").gameObject;
		return slot_go;
	}

	// A shop's row as the shops click and check it: a collider, a ClickSender (no label) and a checkbox.
	public static GameObject ShopSlot(GameObject panel, string name)
	{
		GameObject slot_go = Add(panel, name);
		slot_go.AddComponent<BoxCollider>();
		// No label, unlike Button.
		slot_go.AddComponent<ClickSender>();
		slot_go.AddComponent<UICheckbox>();
		return slot_go;
	}

	public static Texture2D Texture(string name, int width, int height)
	{
		// new Texture2D(width, height) makes an RGBA32 texture with mipmaps. No pixels are set
		// here, and the name only identifies it.
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}
}
