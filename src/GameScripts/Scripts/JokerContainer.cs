/*
 * Drives the joker button. InitMe builds a hidden joker card, wires the click and hold handlers
 * and shows the count, which starts at one. A click with jokers in stock counts the use and passes
 * the card to JokerSelected listeners. With none in stock, a click buys one if the player has
 * enough cash, or else opens the cash panel. AddJoker and RemoveJoker keep the count label, the
 * button tint and the buy icon in step. Holding the button shows a price tooltip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JokerContainer : MonoBehaviour
{
  public delegate void SendClick(Card c);

  public GameObject quantity_field;
  public GameObject card_cont_pf;
  public GameObject joker_btn_go;
  public UISprite buy_icon;
  public PopUpsControllerGame popUpsController;
  /// <summary>
  /// Depth given to the joker card in InitMe, which then raises it by one.
  /// </summary>
  public int min_depth;
  public int max_depth;
  public int available_jokers;
  public int number_of_used_jokers;
  public GameObject tooltip_pf;
  public GameObject tooltip_phones_pf;
  /// <summary>
  /// Null until the first RemoveAllTooltips call. JokerHold makes that call before adding to the
  /// list.
  /// </summary>
  private List<GameObject> openedTooltips;
  private QuantityField _quantity_field;
  private GameObject _bg_joker_card;
  private Card _joker_card;
  private RemoteManager _remote_manager;

  public event SendClick JokerSelected;

  public void InitMe()
  {
    this.available_jokers = 1;
    this.number_of_used_jokers = 0;
    // The card is created as a hidden child. Only its Card component is handed to listeners.
    this._bg_joker_card = NGUITools.AddChild(this.gameObject, this.card_cont_pf);
    NGUITools.SetActive(this._bg_joker_card, false);
    this._joker_card = this._bg_joker_card.GetComponent<Card>();
    this._joker_card.killed = false;
    this._joker_card.AddCardFace(CardOperations.JOKER);
    this._joker_card.ApplyColor(3);
    this._joker_card.ShowFace(true, false);
    this._joker_card.GrayMe(false);
    this._joker_card.SetDepth(this.min_depth);
    ++this.min_depth;
    ClickSender jokerButton = this.joker_btn_go.GetComponent<ClickSender>();
    jokerButton.MouseClick += this.JokerClicked;
    jokerButton.MouseHold += this.JokerHold;
    jokerButton.colliding_sprite.GetComponent<UISprite>().MakePixelPerfect();
    this.joker_btn_go.GetComponent<BoxCollider>().enabled = true;
    this._quantity_field = this.quantity_field.GetComponent<QuantityField>();
    this._quantity_field.ShowQuantity(this.available_jokers);
    this.buy_icon.enabled = false;
  }

  /// <summary>
  /// Reverses one use: the used count drops and the joker returns to stock.
  /// </summary>
  public void UndoMove()
  {
    --this.number_of_used_jokers;
    this.AddJoker();
  }

  public void AddJoker()
  {
    ++this.available_jokers;
    // The white tint comes back once the count is positive, for example when it goes from 0 to 1.
    if (this.available_jokers > 0)
    {
      ClickSender jokerButton = this.joker_btn_go.GetComponent<ClickSender>();
      TweenColor.Begin(jokerButton.colliding_sprite, 0.01f, Color.white);
      this.buy_icon.enabled = false;
    }
    this._quantity_field.ShowQuantity(this.available_jokers);
  }

  public void RemoveJoker()
  {
    --this.available_jokers;
    if (this.available_jokers < 1)
    {
      // At zero the buy icon always shows. The button turns gray only when the player cannot
      // afford the price.
      if ((double) PlayerModel.Instance.player.cash < (double) AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER].price)
      {
        ClickSender jokerButton = this.joker_btn_go.GetComponent<ClickSender>();
        TweenColor.Begin(jokerButton.colliding_sprite, 0.01f, Color.gray);
      }
      this.buy_icon.enabled = true;
      this.buy_icon.MakePixelPerfect();
    }
    this._quantity_field.ShowQuantity(this.available_jokers);
  }

  private void JokerClicked(ClickSenderEvent cse)
  {
    // With no listener the click is ignored entirely, purchase included.
    if (this.JokerSelected == null)
      return;
    if (this.available_jokers > 0)
    {
      ++this.number_of_used_jokers;
      this.JokerSelected(this._joker_card);
    }
    else
    {
      ItemVO itemVo = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
      if ((double) PlayerModel.Instance.player.cash >= (double) itemVo.price)
      {
        // The remote manager is fetched, and its headers and URL set, on the first purchase only.
        if (this._remote_manager == null)
        {
          this._remote_manager = this.gameObject.GetComponent<RemoteManager>();
          this._remote_manager.AddHeader("Content-Type", "application/x-amf");
          this._remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
          this._remote_manager.url = AppConfig.Instance.GATEWAY_URL;
        }
        Amf.Amf3Array parameters = new Amf.Amf3Array();
        Amf.Amf3Array amf3Array = new Amf.Amf3Array();
        // The request body is a one-entry map from item name to quantity 1, followed by true.
        itemVo.quantity = 1;
        amf3Array.AssociativeArray.Add(itemVo.name, (object) itemVo.quantity);
        parameters.DenseArray.Add((object) amf3Array);
        parameters.DenseArray.Add((object) true);
        AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, parameters);
        request.successHandler += new OnResponseDelegate(this.OnSuccess);
        request.failHandler += new OnResponseDelegate(this.OnFail);
        this._remote_manager.Call(request);
        // The joker is added at once, without waiting for the reply. Cash is deducted only in
        // OnSuccess.
        this.AddJoker();
        this.popUpsController.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("joker-use"));
      }
      else
        this.popUpsController.ShowAdditionalPanel("cash");
    }
  }

  private void JokerHold(ClickSenderEvent cse)
  {
    this.RemoveAllTooltips();
    string iconType = "cash";
    string price = string.Empty;
    float outOffsetX = 0.0f;
    float outOffsetY = 60f;
    ItemVO itemVo = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
    price = itemVo.price.ToString();
    string title = TextUtil.Instance.GetText("booster_deck_joker");
    string description = TextUtil.Instance.GetText("info_deck_joker");
    GameObject tooltipPrefab = this.tooltip_pf;
    // Screens under 768 pixels tall get the phone tooltip prefab.
    if (Screen.height < 768)
      tooltipPrefab = this.tooltip_phones_pf;
    // The tooltip is parented beside the pressed object and anchored to it, 60 units up.
    GameObject tooltip = NGUITools.AddChild(cse.clicked_game_object.transform.parent.gameObject, tooltipPrefab);
    tooltip.GetComponent<TooltipManager>().Init(cse.clicked_game_object.transform, title, iconType, price, description, outOffsetX, outOffsetY);
    this.openedTooltips.Add(tooltip);
  }

  private void RemoveAllTooltips()
  {
    if (this.openedTooltips != null && this.openedTooltips.Count > 0)
    {
      for (int index = 0; index < this.openedTooltips.Count; ++index)
        UnityEngine.Object.Destroy(this.openedTooltips[index]);
    }
    // The list is always replaced, so it only ever holds tooltips opened afterwards.
    this.openedTooltips = new List<GameObject>();
  }

  /// <summary>
  /// Charges the joker price to the player, notifies listeners of the player model, sends stats and
  /// marks the player as a buyer.
  /// </summary>
  private void OnSuccess(object data)
  {
    ItemVO itemVo = AppModel.Instance.items_library[AppConfig.BOOST_DECK_JOKER];
    PlayerModel.Instance.player.cash -= itemVo.price;
    PlayerModel.Instance.Updated();
    AppModel.Instance.SendStats_post_helper(AppConfig.BOOST_DECK_JOKER, LevelModel.Instance.current_level);
    LevelModel.Instance.isBuyer = true;
  }

  private void OnFail(object data)
  {
    AppConfig.Instance.popupsController.ShowPanel("connection_problem");
  }

  /// <summary>
  /// Only min_depth changes. This reaches the joker card only if called before InitMe reads it.
  /// </summary>
  public void SetDepth(int my_depth)
  {
    this.min_depth = my_depth;
  }
}
