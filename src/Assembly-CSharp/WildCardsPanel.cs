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
		ClickSender component = close_btn_go.GetComponent<ClickSender>();
		component.DoubleHitArea();
		component.MouseClick += CloseMe;
		component = left_btn_go.GetComponent<ClickSender>();
		component.DoubleHitArea();
		component.MouseClick += SlideLeft;
		component = right_btn_go.GetComponent<ClickSender>();
		component.DoubleHitArea();
		component.MouseClick += SlideRight;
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
		_carousel.Init();
		for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
		{
			ItemVO itemVO = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			GameObject gameObject = NGUITools.AddChild(wild_cards_container.gameObject, card_cont_pf);
			float num = (-6 + i) * (AppConfig.Instance.card_width * max_scale + 5f);
			float num2 = 6f * (AppConfig.Instance.card_width * max_scale + 5f);
			Vector3 localScale = gameObject.transform.localScale;
			localScale.x = max_scale - Mathf.Abs(num / num2);
			localScale.y = localScale.x;
			gameObject.transform.localPosition = new Vector3(num, (0f - AppConfig.Instance.card_height) / 2f, -30f);
			gameObject.transform.localScale = localScale;
			_wild_cards.Add(itemVO.name, gameObject);
			Card component2 = gameObject.GetComponent<Card>();
			component2.killed = false;
			component2.AddCardFace(AppConfig.Instance.CardValue(i));
			component2.WildMode(true);
			component2.ApplyColor(3);
			component2.ShowFace(true, false);
			if (itemVO.quantity > 0)
			{
				component2.BlackMe(false);
			}
			else
			{
				component2.BlackMe(true);
			}
			_items.Add(component2, AppConfig.WILD_CARDS[i]);
			_carousel.carousel_elements.Add(gameObject);
			component2.SetDepth(5);
		}
		_carousel.Init();
		StartCoroutine(InitPositions());
	}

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
		if (_wild_cards != null)
		{
			for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
			{
				ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
				Card card = _wild_cards[item.name].GetComponent<Card>();
				if (item.quantity > 0)
				{
					card.BlackMe(false);
					ClickSender component = card.gameObject.GetComponent<ClickSender>();
					component.click_sender_event.card = card;
					component.MouseClick -= CardClicked;
					component.MouseClick += CardClicked;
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
		ClickSender component = card.GetComponent<ClickSender>();
		component.MouseClick -= CardClicked;
		game._pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("match-card"));
		ItemVO itemVO = AppModel.Instance.items_library[_items[card]];
		Game component2 = game_go.GetComponent<Game>();
		component2.WildCardUsed(card);
		component2._level_time_cs.Resume();
		itemVO.quantity = 0;
		HUDGame component3 = hud_game_go.GetComponent<HUDGame>();
		component3.wild_cards_cubby.UpdatePositions();
		component3.wild_cards_cubby.RemoveCardFromServer(itemVO);
		NGUITools.SetActive(base.gameObject, false);
	}

	private void CardClickedOLD(Card c)
	{
		ItemVO itemVO = AppModel.Instance.items_library[_items[c]];
		Game component = game_go.GetComponent<Game>();
		component.WildCardUsed(c);
		itemVO.quantity = 0;
		NGUITools.SetActive(base.gameObject, false);
		HUDGame component2 = hud_game_go.GetComponent<HUDGame>();
		component2.wild_cards_cubby.UpdatePositions();
	}

	private void CloseMe(ClickSenderEvent cse)
	{
		Game component = game_go.GetComponent<Game>();
		component._level_time_cs.Resume();
		NGUITools.SetActive(base.gameObject, false);
	}

	private void SlideLeft(ClickSenderEvent cse)
	{
		_carousel.AddScroll(-1);
	}

	private void SlideRight(ClickSenderEvent cse)
	{
		_carousel.AddScroll(1);
	}
}
