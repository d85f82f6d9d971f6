/*
 * Modal panel that offers wild cards in a Carousel. Start builds one card per AppConfig.WILD_CARDS
 * id, lays them in a row with index 6 at center, and records name-to-object and Card-to-id maps.
 * DressMe pauses the level timer and, one frame later, refreshes each card's blackened state and
 * hooks clicks on cards with quantity above zero. A card click hands the card to Game, resumes the
 * timer, zeroes its quantity, updates the HUD cubby and hides the panel. Close resumes and hides
 * the panel, and the arrows scroll the carousel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WildCardsPanel : MonoBehaviour
{
	public delegate void SendEvent(GameEventArgs event_data);

	public GameObject game_go;

	public GameObject hud_game_go;

	public GameObject close_btn_go;

	public GameObject left_btn_go;

	public GameObject right_btn_go;

	public GameObject card_cont_pf;

	public GameObject wild_cards_container;

	private Dictionary<string, GameObject> _wild_cards;

	private Dictionary<Card, string> _items;

	private bool _locked;

	private Game game;

	private Carousel _carousel;

	private float max_scale = 1.2f;

	public event SendEvent WildCardUsed;

	private void Start()
	{
		ClickSender button = close_btn_go.GetComponent<ClickSender>();
		button.DoubleHitArea();
		button.MouseClick += CloseMe;
		button = left_btn_go.GetComponent<ClickSender>();
		button.DoubleHitArea();
		button.MouseClick += SlideLeft;
		button = right_btn_go.GetComponent<ClickSender>();
		button.DoubleHitArea();
		button.MouseClick += SlideRight;
		_wild_cards = new Dictionary<string, GameObject>();
		_items = new Dictionary<Card, string>();
		_carousel = wild_cards_container.GetComponent<Carousel>();
		_carousel.carousel_elements = new List<GameObject>();
		_carousel.element_positions = new List<int>(new int[13]
		{
			-425,
			-385,
			-335,
			-270,
			-190,
			-100,
			0,
			100,
			190,
			270,
			335,
			385,
			425
		});
		// This first Init runs on an empty list, so only the later call after the loop subscribes
		// the cards.
		_carousel.Init();
		for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
		{
			ItemVO itemVO = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			GameObject cardCont = NGUITools.AddChild(wild_cards_container.gameObject, card_cont_pf);
			// Cards sit one slot apart with index 6 at x = 0. For example, with card_width 100 the
			// slot is 125, i = 0 lands at -750 with scale 0.2, and i = 6 lands at 0 with scale
			// 1.2.
			float x = (-6 + i) * (AppConfig.Instance.card_width * max_scale + 5f);
			float scaleDistance = 6f * (AppConfig.Instance.card_width * max_scale + 5f);
			Vector3 localScale = cardCont.transform.localScale;
			localScale.x = max_scale - Mathf.Abs(x / scaleDistance);
			localScale.y = localScale.x;
			// Shifts each card down by half its height, and z -30 places the cards in front of the
			// panel.
			cardCont.transform.localPosition = new Vector3(x, (0f - AppConfig.Instance.card_height) / 2f, -30f);
			cardCont.transform.localScale = localScale;
			// Dictionary.Add throws if two wild card items share a name.
			_wild_cards.Add(itemVO.name, cardCont);
			Card card = cardCont.GetComponent<Card>();
			card.killed = false;
			// The face value comes from the card's index in WILD_CARDS, not from the item.
			card.AddCardFace(AppConfig.Instance.CardValue(i));
			card.WildMode(true);
			card.ApplyColor(3);
			card.ShowFace(true, false);
			if (itemVO.quantity > 0)
			{
				card.BlackMe(false);
			}
			else
			{
				card.BlackMe(true);
			}
			_items.Add(card, AppConfig.WILD_CARDS[i]);
			_carousel.carousel_elements.Add(cardCont);
			card.SetDepth(5);
		}
		_carousel.Init();
		StartCoroutine(InitPositions());
	}

	/// <summary>
	/// Runs after one frame so screen metrics are settled. It places the close button and the
	/// arrows 40 * dialogsMulty in from the screen edges, in pixelSize units. Screen.width / 2 is
	/// integer division.
	/// </summary>
	private IEnumerator InitPositions()
	{
		yield return new WaitForEndOfFrame();
		Vector3 localPosition = close_btn_go.transform.localPosition;
		localPosition.x = Screen.width / 2 * AppConfig.Instance.pixelSize - 40f * AppConfig.Instance.dialogsMulty;
		localPosition.y = Screen.height / 2 * AppConfig.Instance.pixelSize - 40f * AppConfig.Instance.dialogsMulty;
		close_btn_go.transform.localPosition = localPosition;
		localPosition = close_btn_go.GetComponent<BoxCollider>().center;
		localPosition.z = -1f;
		close_btn_go.GetComponent<BoxCollider>().center = localPosition;
		localPosition = left_btn_go.transform.localPosition;
		localPosition.x = -Screen.width / 2 * AppConfig.Instance.pixelSize + 40f * AppConfig.Instance.dialogsMulty;
		localPosition.y = 0f;
		left_btn_go.transform.localPosition = localPosition;
		// The arrows are doubled in scale. This coroutine runs only from Start, so the doubling
		// happens once.
		left_btn_go.transform.localScale *= 2f;
		localPosition = right_btn_go.transform.localPosition;
		localPosition.x = Screen.width / 2 * AppConfig.Instance.pixelSize - 40f * AppConfig.Instance.dialogsMulty;
		localPosition.y = 0f;
		right_btn_go.transform.localPosition = localPosition;
		right_btn_go.transform.localScale *= 2f;
	}

	public void DressMe()
	{
		game = game_go.GetComponent<Game>();
		game._level_time_cs.Pause();
		StartCoroutine(DressMeIE());
	}

	private IEnumerator DressMeIE()
	{
		yield return new WaitForEndOfFrame();
		// _wild_cards is built in Start, so until Start has run this refresh does nothing.
		if (_wild_cards != null)
		{
			for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
			{
				ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
				Card card = _wild_cards[item.name].GetComponent<Card>();
				if (item.quantity > 0)
				{
					card.BlackMe(false);
					ClickSender clickSender = card.gameObject.GetComponent<ClickSender>();
					clickSender.click_sender_event.card = card;
					// Removing before adding keeps exactly one handler per card across repeated
					// DressMe calls.
					clickSender.MouseClick -= CardClicked;
					clickSender.MouseClick += CardClicked;
				}
				else
				{
					card.BlackMe(true);
				}
			}
		}
	}

	private void CardClicked(ClickSenderEvent cse)
	{
		Card card = cse.card;
		ClickSender clickSender = card.GetComponent<ClickSender>();
		// The clicked card is unhooked first so it cannot be used twice before the next DressMe.
		clickSender.MouseClick -= CardClicked;
		game._pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
		ItemVO itemVO = AppModel.Instance.items_library[_items[card]];
		Game levelGame = game_go.GetComponent<Game>();
		levelGame.WildCardUsed(card);
		levelGame._level_time_cs.Resume();
		// The item's quantity is set to 0, not decremented.
		itemVO.quantity = 0;
		HUDGame hudGame = hud_game_go.GetComponent<HUDGame>();
		hudGame.wild_cards_cubby.UpdatePositions();
		// The HUD cubby reorders its cards and reports the used item through RemoveCardFromServer.
		hudGame.wild_cards_cubby.RemoveCardFromServer(itemVO);
		NGUITools.SetActive(base.gameObject, false);
	}

	private void CardClickedOLD(Card c)
	{
		ItemVO itemVO = AppModel.Instance.items_library[_items[c]];
		Game levelGame = game_go.GetComponent<Game>();
		levelGame.WildCardUsed(c);
		itemVO.quantity = 0;
		NGUITools.SetActive(base.gameObject, false);
		HUDGame hudGame = hud_game_go.GetComponent<HUDGame>();
		hudGame.wild_cards_cubby.UpdatePositions();
	}

	/// <summary>
	/// Closing without a pick resumes the level timer that DressMe paused.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse)
	{
		Game levelGame = game_go.GetComponent<Game>();
		levelGame._level_time_cs.Resume();
		NGUITools.SetActive(base.gameObject, false);
	}

	/// <summary>
	/// Direction -1 makes the Carousel's next delta +160 * dialogsMulty, so the row moves right and
	/// reveals cards on the left.
	/// </summary>
	private void SlideLeft(ClickSenderEvent cse)
	{
		_carousel.AddScroll(-1);
	}

	private void SlideRight(ClickSenderEvent cse)
	{
		_carousel.AddScroll(1);
	}
}
