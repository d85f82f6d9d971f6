using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// LevelScene HUD (TableWithCards.hud_game): the four helper boosters (wizard, goblin, dwarf, elf: OnDemandBooster + ClickSender),
// the two cure-all buttons for the level's obstacles (cure_1, cure_2: ClickSender + UISprite), the settings button that opens
// the exit pop-up, and the wild-cards cubby that opens the wild-cards pop-up. A booster or cure is taken from the player's items,
// else bought with cash, else the cash shop opens; in tutorial mode it is free. Needs a RemoteManager on its object.
public class HUDGame : MonoBehaviour
{
	public GameObject pop_ups_controller;
	[HideInInspector]
	public PopUpsControllerGame _pop_ups_controller_cs;
	public Game game;

	public GameObject wizard;
	public GameObject goblin;
	public GameObject dwarf;
	public GameObject elf;
	public int strike_cards_quantity = 3;

	public GameObject cure_1;
	public GameObject cure_2;

	public GameObject settings_go;
	public WildCardsCubby wild_cards_cubby;

	public bool boostersIsAllowed = true;
	[HideInInspector]
	public bool tutorialMode = false;

	private RemoteManager _remote_manager;

	void Start()
	{
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsControllerGame>();

		InitBooster(wizard, AppConfig.BOOST_WIZARD, BoosterWizard);
		InitBooster(goblin, AppConfig.BOOST_GOBLIN, BoosterGoblin);
		InitBooster(dwarf, AppConfig.BOOST_DWARF, BoosterDwarf);
		InitBooster(elf, AppConfig.BOOST_ELF, BoosterElf);

		NGUITools.SetActive(cure_1, false);
		NGUITools.SetActive(cure_2, false);

		settings_go.GetComponent<ClickSender>().MouseClick += SettingsClicked;
		wild_cards_cubby.GetComponent<ClickSender>().MouseClick += WildCardsClicked;
		game.WildCollected += WildCollected;
	}

	private void InitBooster(GameObject booster_go, string item_name, ClickSender.SendClick on_click)
	{
		OnDemandBooster booster = booster_go.GetComponent<OnDemandBooster>();
		ItemVO item = AppModel.Instance.items_library[item_name];
		// A locked booster gets no click handler and no quantity, so it never responds.
		if (LevelModel.Instance.current_level < item.level)
		{
			booster.ItemName = "booster_locked";
			return;
		}
		booster.ItemName = item_name;
		booster.Quantity_field.ShowQuantity(item.quantity);
		booster_go.GetComponent<ClickSender>().MouseClick += on_click;
	}

	// HUD BOOSTERS

	// The wizard changes the open card into the rank that matches the most open table cards.
	public void BoosterWizard(ClickSenderEvent cse)
	{
		if (!boostersIsAllowed || !Pay(AppConfig.BOOST_WIZARD, wizard))
		{
			return;
		}
		TableWithCards table = game.table_with_cards.GetComponent<TableWithCards>();
		string best_face = AppConfig.Instance.CardValue(0);
		// Starting at -1 means rank 0 wins when nothing matches. A strict greater-than keeps the
		// lowest rank on ties.
		int best_matches = -1;
		for (int i = 0; i < CardOperations.RANKS; i++)
		{
			string face = AppConfig.Instance.CardValue(i);
			int matches = table.MatchingCards(face).Count;
			if (matches > best_matches)
			{
				best_matches = matches;
				best_face = face;
			}
		}
		game.deck.GetComponent<Deck>().slot_1.ChangeOpenCard(best_face);
		game.CheckHightLights();
	}

	// The goblin turns the table's hidden cards face up.
	public void BoosterGoblin(ClickSenderEvent cse)
	{
		if (!boostersIsAllowed || !Pay(AppConfig.BOOST_GOBLIN, goblin))
		{
			return;
		}
		game.table_with_cards.GetComponent<TableWithCards>().UncoverAllCards();
	}

	// The dwarf strikes open cards off the table: they fall and count as played.
	public void BoosterDwarf(ClickSenderEvent cse)
	{
		if (!boostersIsAllowed || !Pay(AppConfig.BOOST_DWARF, dwarf))
		{
			return;
		}
		Card[] struck = game.table_with_cards.GetComponent<TableWithCards>().StrikeCards(strike_cards_quantity);
		for (int i = 0; i < struck.Length; i++)
		{
			// Puzzle levels kill cards one way and all other modes another; only non-puzzle levels
			// check the time line.
			if (LevelModel.Instance.level.mode == "puzzle")
			{
				game.KillCard(struck[i], true);
			}
			else
			{
				game.KillCardBlitz(struck[i]);
			}
		}
		if (LevelModel.Instance.level.mode != "puzzle")
		{
			game.CheckTimeLine();
		}
		game.CheckHightLights();
	}

	// The elf waits for the player to choose a card; Game removes it and allows the boosters again.
	public void BoosterElf(ClickSenderEvent cse)
	{
		if (!boostersIsAllowed || !Pay(AppConfig.BOOST_ELF, elf))
		{
			return;
		}
		// Until Game allows them again, every booster and every cure button refuses clicks.
		boostersIsAllowed = false;
		game.ElfBooster();
	}

	// CURE-ALL BUTTONS

	// The level's obstacle counts (TableWithCards): the first two kinds present get the cure buttons.
	public void SetCures(int cobweb, int ice, int infected, int sand, int wax, int wood)
	{
		List<string> cures = new List<string>();
		if (cobweb > 0) cures.Add(AppConfig.BOOST_CURE_ALL_COBEWEB);
		if (ice > 0) cures.Add(AppConfig.BOOST_CURE_ALL_FROZEN);
		if (infected > 0) cures.Add(AppConfig.BOOST_CURE_ALL_INFECTED);
		if (sand > 0) cures.Add(AppConfig.BOOST_CURE_ALL_SAND);
		if (wax > 0) cures.Add(AppConfig.BOOST_CURE_ALL_WAX);
		if (wood > 0) cures.Add(AppConfig.BOOST_CURE_ALL_WOOD);

		// Kinds are taken in this fixed order: cobweb, ice, infected, sand, wax, wood. With ice,
		// wax and wood present, ice and wax get the buttons and wood gets none.
		SetCure(cure_1, cures.Count > 0 ? cures[0] : null);
		SetCure(cure_2, cures.Count > 1 ? cures[1] : null);
	}

	private void SetCure(GameObject cure_go, string cure_name)
	{
		ClickSender cs = cure_go.GetComponent<ClickSender>();
		// The id is set even when null, so CheckCure and DeactivateCure skip a hidden button.
		cs.click_sender_event.id = cure_name;
		if (cure_name == null)
		{
			NGUITools.SetActive(cure_go, false);
			return;
		}
		NGUITools.SetActive(cure_go, true);
		cure_go.GetComponent<UISprite>().spriteName = "booster_icon_" + cure_name;
		// The handler is removed before it is added, so a second SetCures does not attach it
		// twice.
		cs.MouseClick -= CureAction;
		cs.MouseClick += CureAction;
	}

	public void CureAction(ClickSenderEvent cse)
	{
		// A cure has no quantity label, so Pay gets null.
		if (!boostersIsAllowed || !Pay(cse.id, null))
		{
			return;
		}
		TableWithCards table = game.table_with_cards.GetComponent<TableWithCards>();
		if (cse.id == AppConfig.BOOST_CURE_ALL_COBEWEB)
		{
			table.CureAllCobweb();
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_FROZEN)
		{
			table.CureIce(null);
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_INFECTED)
		{
			table.CureAllInfected();
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_SAND)
		{
			table.CureSand(null);
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_WAX)
		{
			// The wax count is read once, and CureWax is called that many times.
			int wax_cards = table.GetWaxCardsCount();
			for (int i = 0; i < wax_cards; i++)
			{
				table.CureWax();
			}
		}
		else if (cse.id == AppConfig.BOOST_CURE_ALL_WOOD)
		{
			table.CureAllWood();
		}
		// A cure button works once per use: it is locked right after it acts.
		DeactivateCure(cse.id);
		game.CheckHightLights();
	}

	// No card of that obstacle is left: its cure button is greyed and takes no more clicks.
	public void DeactivateCure(string cure_name)
	{
		foreach (GameObject cure_go in new GameObject[] { cure_1, cure_2 })
		{
			ClickSender cs = cure_go.GetComponent<ClickSender>();
			if (cs.click_sender_event.id == cure_name)
			{
				cs.is_locked = true;
				// A 0.01 s tween makes the grey take effect almost at once.
				TweenColor.Begin(cure_go, 0.01f, Color.gray);
			}
		}
	}

	// After a play: a cure button whose obstacle is gone from the table is greyed.
	public void CheckCureBoostersActual()
	{
		CheckCure(cure_1);
		CheckCure(cure_2);
	}

	private void CheckCure(GameObject cure_go)
	{
		string cure_name = cure_go.GetComponent<ClickSender>().click_sender_event.id;
		if (cure_name == null || !cure_go.activeSelf)
		{
			return;
		}
		TableWithCards table = game.table_with_cards.GetComponent<TableWithCards>();
		int left = 0;
		if (cure_name == AppConfig.BOOST_CURE_ALL_COBEWEB) left = table.GetCobwebCardsCount();
		else if (cure_name == AppConfig.BOOST_CURE_ALL_FROZEN) left = CountLeft(table, table._tcc_cs.ice_cards, c => c.IsFrozen());
		else if (cure_name == AppConfig.BOOST_CURE_ALL_INFECTED) left = table.GetInfectedCardsCount();
		else if (cure_name == AppConfig.BOOST_CURE_ALL_SAND) left = CountLeft(table, table._tcc_cs.sand_cards, c => c.IsSand());
		else if (cure_name == AppConfig.BOOST_CURE_ALL_WAX) left = table.GetWaxCardsCount();
		else if (cure_name == AppConfig.BOOST_CURE_ALL_WOOD) left = table.GetWoodCardsCount();
		if (left < 1)
		{
			DeactivateCure(cure_name);
		}
	}

	// The ice and sand lists keep the cards that the cure cards freed: only those still frozen or in sand are left to cure.
	private int CountLeft(TableWithCards table, List<int> card_ids, System.Predicate<Card> covered)
	{
		int left = 0;
		foreach (int id in card_ids)
		{
			Card c = table._tcc_cs.GetCard(id);
			// Killed cards are not counted as left to cure.
			if (!c.killed && covered(c))
			{
				left++;
			}
		}
		return left;
	}

	// PAYING

	// Free in tutorial mode; else one of the player's items is used, or one is bought with cash; else the cash shop opens.
	private bool Pay(string item_name, GameObject booster_go)
	{
		if (tutorialMode)
		{
			return true;
		}
		ItemVO item = AppModel.Instance.items_library[item_name];
		if (item.quantity > 0)
		{
			// The local count drops before the server call, and the server is sent the new count.
			item.quantity--;
			RemoveItem(item);
		}
		else if (PlayerModel.Instance.player.cash >= item.price)
		{
			// The booster acts at once, but cash is taken only when the purchase answer succeeds
			// (OnBought).
			BuyItem(item);
		}
		else
		{
			_pop_ups_controller_cs.ShowAdditionalPanel("cash");
			return false;
		}
		if (booster_go != null)
		{
			booster_go.GetComponent<OnDemandBooster>().Quantity_field.ShowQuantity(item.quantity);
		}
		return true;
	}

	private void BuyItem(ItemVO item)
	{
		if (_pop_ups_controller_cs.Audio_Source)
		{
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		Amf.Amf3Array content = new Amf.Amf3Array();
		Amf.Amf3Array items = new Amf.Amf3Array();
		items.AssociativeArray.Add(item.name, 1);
		content.DenseArray.Add(items);
		content.DenseArray.Add(true);

		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, content);
		request.successHandler += delegate(object data) { OnBought(item); };
		request.failHandler += OnFail;
		RemoteManagerReady().Call(request);
	}

	// The bought one was used at once: the cash goes and the server keeps what the player still holds.
	private void OnBought(ItemVO item)
	{
		PlayerModel.Instance.player.cash -= item.price;
		PlayerModel.Instance.Updated();
		LevelModel.Instance.isBuyer = true;
		AppModel.Instance.SendStats_post_helper(item.name, LevelModel.Instance.current_level);
		RemoveItem(item);
	}

	// The server keeps the quantity left.
	private void RemoveItem(ItemVO item)
	{
		Amf.Amf3Array content = new Amf.Amf3Array();
		Amf.Amf3Array items = new Amf.Amf3Array();
		items.AssociativeArray.Add(item.name, item.quantity);
		content.DenseArray.Add(items);
		content.DenseArray.Add(false);

		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, content);
		request.failHandler += OnFail;
		RemoteManagerReady().Call(request);
	}

	private RemoteManager RemoteManagerReady()
	{
		if (_remote_manager == null)
		{
			// The gateway address is read on first use only, so a later change to GATEWAY_URL is
			// not picked up here.
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
		}
		return _remote_manager;
	}

	private void OnFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}

	// SETTINGS AND WILD CARDS

	// The settings button pauses the level and offers to leave it (the exit pop-up's resume unpauses).
	private void SettingsClicked(ClickSenderEvent cse)
	{
		// A click while the level is already paused does nothing, so the exit pop-up never opens
		// twice.
		if (LevelModel.Instance.is_paused)
		{
			return;
		}
		LevelModel.Instance.PauseLevel(true);
		_pop_ups_controller_cs.ShowPanel("exit_game");
	}

	private void WildCardsClicked(ClickSenderEvent cse)
	{
		// An empty cubby opens no pop-up.
		if (!wild_cards_cubby.IsAnyCardExists())
		{
			return;
		}
		GameObject panel = _pop_ups_controller_cs.ShowPanel("wild_cards");
		StartCoroutine(DressWildCardsIE(panel.GetComponent<WildCardsPanel>()));
	}

	// The pop-up builds its cards in its Start, on the frame after it is first shown: it is dressed after that.
	private IEnumerator DressWildCardsIE(WildCardsPanel panel)
	{
		yield return null;
		panel.DressMe();
	}

	private void WildCollected(Card card)
	{
		wild_cards_cubby.AddCard(card);
	}
}
