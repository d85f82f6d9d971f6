/*
 * Runs a five-slot popup for buying in-game cash through Google in-app billing. Each slot i stands
 * for product and package index _product_start_index + i. Start fills the slots with cash amounts
 * from the packages and prices from the Google SKU list. Buy starts the store purchase, and
 * OnPurchaseSucceeded sends the receipt to the server for checking. On server success the product
 * is consumed and the cash is credited. _pop_ups_controller is only assigned in Show, so the click
 * handlers depend on Show having run first.
 */
using System;
using System.Collections;
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public class BuyCash : MonoBehaviour
{
    public GameObject pop_ups_controller;
    public GameObject label_txt;
    public GameObject close_btn;
    public GameObject buy_btn;
    public GameObject slot_1_btn;
	public GameObject slot_2_btn;
	public GameObject slot_3_btn;
	public GameObject slot_4_btn;
	public GameObject slot_5_btn;

    private PopUpsControllerBase _pop_ups_controller;
    private UILabel _label_txt;
    private GameObject[] _slots;
    /// <summary>
    /// Cash amount per slot as text, filled by ParseSlotData and parsed as an int in BuyCallback.
    /// </summary>
    private string[] _infos;
    /// <summary>
    /// Selected slot index as a string, in the same form as the click event ids "0".."4", so the
    /// first slot is selected by default.
    /// </summary>
    private string _selected_slot_id = "0";
    /// <summary>
    /// Offset from slot index to product and package id: slot 0 maps to 6 and slot 4 maps to 10.
    /// </summary>
    private int _product_start_index = 6;
    private string _sku;
    private RemoteManagerSimple _remote_manager_simple;

    void Start()
    {
        _label_txt = label_txt.GetComponent<UILabel>();

        ClickSender close_click = close_btn.GetComponent<ClickSender>();
        close_click.MouseClick += CloseMe;

        ClickSender buy_click = buy_btn.GetComponent<ClickSender>();
        buy_click.MouseClick += Buy;

        // Must run before the loop, because DressMe reads _infos[i].
        ParseSlotData();

        _slots = new GameObject[]{ slot_1_btn, slot_2_btn, slot_3_btn, slot_4_btn, slot_5_btn };
        string price = string.Empty;
        for(int i = 0; i < _slots.Length; i++)
        {
            // For example, i = 2 gives the product id PRODUCT_ID + "8".
            int _sku_index = _product_start_index + i;
            string product_id = AppConfig.Instance.PRODUCT_ID + _sku_index;
            if(!AppModel.isKindle)
            {
                // Looks up the store entry whose productId equals product_id and takes its price
                // string.
                for(int j = 0; j < AppModel.Instance.google_sku_info.Count; j++)
                {
                    if(AppModel.Instance.google_sku_info[j].productId == product_id)
                    {
                        price = AppModel.Instance.google_sku_info[j].price;
                    }
                }
            }
            BuySlot slot = _slots[i].GetComponent<BuySlot>();
            slot.DressMe(_infos[i], price, "cash");            

            ClickSender _click_sender = _slots[i].GetComponent<ClickSender>();
            // Each slot gets its own event whose id is its index, which SlotSelected stores as the
            // selection.
            _click_sender.click_sender_event = new ClickSenderEvent();
            _click_sender.click_sender_event.id = string.Empty + i;
            _click_sender.MouseClick += SlotSelected;
            // Checks the box of the slot that matches the default selection.
            if(string.Empty + i == _selected_slot_id)
            {
                UICheckbox _checkbox = _slots[i].GetComponent<UICheckbox>();
                _checkbox.isChecked = true;
            }
        }

        _label_txt.text = TextUtil.Instance.GetText("label_addCash");
        buy_click.SetLabel(TextUtil.Instance.GetText("btn_buyNow"));
    }

    void Show()
    {
        if(_pop_ups_controller == null)
        {
            _pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
        }

        StartCoroutine(ShowIE());
    }

    IEnumerator ShowIE()
    {
        // Places the popup half a screen width (scaled by pixelSize) to the right, waits one
        // frame, then slides it to the origin over 0.3 seconds, keeping z at -40.
        transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -40);
        yield return new WaitForEndOfFrame();

        Hashtable settings = new Hashtable();
        settings.Add("position", new Vector3(0, 0, -40));
        settings.Add("islocal", true);
        settings.Add("time", 0.3f);
        settings.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(this.gameObject, settings);
    }

    private void Buy(ClickSenderEvent cse)
    {
        Debug.Log("[BuyCash] [Buy]");

        if(_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }
        // The waiting overlay stays up until one of the purchase or verify callbacks fades it out.
        _pop_ups_controller.waiting.FadeInNoBack();

        // For example, selection "3" gives index 9 and the sku PRODUCT_ID + "9".
        int _sku_index = int.Parse(_selected_slot_id) + _product_start_index;
        string _sku_index_str = _sku_index.ToString();
        _sku = AppConfig.Instance.PRODUCT_ID + _sku_index_str;

        Debug.Log("[BuyCash] [Buy] _sku = " + _sku);

        if(!AppModel.isKindle)
        {
            // Subscribed for each purchase; OnPurchaseSucceeded and OnPurchaseFailed both remove
            // these handlers again.
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIAB.purchaseProduct(_sku);
        }
    }

    void OnPurchaseSucceeded(GooglePurchase google_purchase)
    {
        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;

        WWWForm form = new WWWForm();

        // Takes the part after the last dot of the store product id and maps it to the server
        // package id. With no dot, LastIndexOf returns -1 and Substring(0) keeps the whole id.
        int last_point = google_purchase.productId.LastIndexOf(".");
        string package_id = AppModel.Instance.ProductStoreIdToServerId(google_purchase.productId.Substring(last_point + 1));

        string url;
        string hash;
        // Guests are identified by device id, hashed with the API secret. Other users send their
        // Facebook token and user id, hashed together with the secret. Both send the order id,
        // original JSON and signature for the server to check.
        if(AppModel.Instance.user_type == "guest")
        {
            url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidMobilePayments/format/xml";
            hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);

            form.AddField("device_id", PlayerModel.Instance.device_id);
            form.AddField("hash", hash);
            form.AddField("order_id", google_purchase.orderId);
            form.AddField("package_id", package_id);
            form.AddField("json_sig", google_purchase.originalJson);
            form.AddField("signature", google_purchase.signature);
        }
        else
        {
            url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidPayments/format/xml";
            hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);

            form.AddField("token", FacebookController.Instance.GetAccessToken());
            form.AddField("uid", PlayerModel.Instance.player.user_id);
            form.AddField("hash", hash);
            form.AddField("order_id", google_purchase.orderId);
            form.AddField("package_id", package_id);
            form.AddField("json_sig", google_purchase.originalJson);
            form.AddField("signature", google_purchase.signature);
        }

        // Fetched lazily from this GameObject on the first purchase.
        if(_remote_manager_simple == null)
        {
            _remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
        }
        _remote_manager_simple.form = form;
        _remote_manager_simple.url = url;
        // Subscribed for each call and removed in both verify callbacks.
        _remote_manager_simple.SuccesHandler += OnVerifyApiCallSuccess;
        _remote_manager_simple.FailHandler += OnVerifyApiCallFail;

        _remote_manager_simple.Call();
    }

    private void OnVerifyApiCallSuccess(string data)
    {
        _remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
        _remote_manager_simple.FailHandler -= OnVerifyApiCallFail;

        // Consumed only after the server has accepted the receipt, which lets Google sell the same
        // product again.
        GoogleIAB.consumeProduct(_sku);

        // Credits the amount of the currently selected slot and closes the popup.
        BuyCallback(true);

        if(_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
        }
        _pop_ups_controller.waiting.FadeOutNoBack();
    }

    private void OnVerifyApiCallFail(string data)
    {
        _remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
        _remote_manager_simple.FailHandler -= OnVerifyApiCallFail;

        // The product is not consumed here; the failure is shown as a connection problem.
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");

        _pop_ups_controller.waiting.FadeOutNoBack();
    }

    void OnPurchaseFailed(string error, int responce)
    {
        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;

        // A store-side failure leads to the same panel as a failed server check.
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");

        _pop_ups_controller.waiting.FadeOutNoBack();
    }

    void OnPurchaseFailedIOS(string error)
    {
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
        _pop_ups_controller.waiting.FadeOutNoBack();
    }

    void OnPurchaseCancelled(string error)
    {
        _pop_ups_controller.waiting.FadeOutNoBack();
    }

    void BuyCallback(bool res)
    {
        if(res)
        {
            int _sku_index = int.Parse(_selected_slot_id);
            // For example, slot "1" with _infos[1] = "500" adds 500 cash; Updated then notifies
            // the player model of the change.
            PlayerModel.Instance.player.cash += int.Parse(_infos[_sku_index]);
            PlayerModel.Instance.Updated();
            CloseMe();
        }
    }

    private void SlotSelected(ClickSenderEvent cse)
    {
        if(_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));
        }
        // Stores the clicked slot's id, which Buy reads later to build the sku.
        _selected_slot_id = cse.id;
    }

    /// <summary>
    /// The null default lets BuyCallback call this directly as well as the close button.
    /// </summary>
    private void CloseMe(ClickSenderEvent cse = null)
    {
        if(_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }
        NGUITools.SetActive(gameObject, false);
        // Closing the popup also unpauses the level.
        LevelModel.Instance.PauseLevel(false);
    }

    private void ParseSlotData()
    {
        // One entry per slot; an entry stays null when no package has the matching id.
        _infos = new string[5];
        for(int i = 0; i < _infos.Length; i++)
        {
            for(int j = 0; j < AppModel.Instance.packages.Count; j++)
            {
                int _sku_index = _product_start_index + i;
                // Package ids are compared against 6 + i, the same index used for the store sku.
                if(AppModel.Instance.packages[j].id == _sku_index)
                {
                    _infos[i] = AppModel.Instance.packages[j].currency.ToString();
                }
            }
        }
    }
}
