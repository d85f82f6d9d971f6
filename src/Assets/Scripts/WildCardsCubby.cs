using System.Collections.Generic;
using UnityEngine;

// LevelScene HUD (HUDGame.wild_cards_cubby): the wild cards the player holds, one small card each, in a row.
// A wild card is held when its item (AppConfig.WILD_CARDS, the card's rank - 1) has quantity 1: kept from earlier levels
// or collected from the table in this one. Needs a RemoteManager on its object.
public class WildCardsCubby : MonoBehaviour
{
	public GameObject card_pf;
	public float card_spacing = 30f;

	private Dictionary<string, GameObject> _cards = new Dictionary<string, GameObject>();
	private RemoteManager _remote_manager;

	void Start()
	{
		UpdatePositions();
	}

	// A wild card taken from the table (Game's WildCollected): its item is held now.
	public void AddCard(Card card)
	{
		CardOperations card_operations = new CardOperations();
		int index = card_operations.IntForFace(card.getFace()) - 1;
		ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[index]];
		item.quantity = 1;
		UpdatePositions();
	}

	public bool IsAnyCardExists()
	{
		for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
		{
			if (AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]].quantity > 0)
			{
				return true;
			}
		}
		return false;
	}

	// A card for each held wild card, none for the others, laid out in a row.
	public void UpdatePositions()
	{
		int shown = 0;
		for (int i = 0; i < AppConfig.WILD_CARDS.Count; i++)
		{
			ItemVO item = AppModel.Instance.items_library[AppConfig.WILD_CARDS[i]];
			GameObject card_go = null;
			_cards.TryGetValue(item.name, out card_go);

			if (item.quantity > 0)
			{
				if (card_go == null)
				{
					card_go = NGUITools.AddChild(gameObject, card_pf);
					Card card = card_go.GetComponent<Card>();
					card.killed = false;
					card.AddCardFace(AppConfig.Instance.CardValue(i));
					card.WildMode(true);
					card.ApplyColor(3);
					card.ShowFace(true, false);
					card.SetDepth(5);
					_cards[item.name] = card_go;
				}
				card_go.transform.localPosition = new Vector3(shown * card_spacing * AppConfig.Instance.dialogsMulty, 0f, 0f);
				shown++;
			}
			else if (card_go != null)
			{
				Destroy(card_go);
				_cards.Remove(item.name);
			}
		}
	}

	// A wild card played from the pop-up: the server keeps the quantity left (0).
	public void RemoveCardFromServer(ItemVO item)
	{
		if (_remote_manager == null)
		{
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
		}

		Amf.Amf3Array content = new Amf.Amf3Array();
		Amf.Amf3Array items = new Amf.Amf3Array();
		items.AssociativeArray.Add(item.name, item.quantity);
		content.DenseArray.Add(items);
		content.DenseArray.Add(false);

		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.REMOVE_ITEMS_METHOD, content);
		request.failHandler += OnFail;
		_remote_manager.Call(request);
	}

	private void OnFail(object data)
	{
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
}
