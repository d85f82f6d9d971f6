/*
 * Controls the undo button's tint, buy icon and click lock, and plays a short pulse. Awake starts
 * it locked and gray with the icon hidden. Init records the pixel-perfect scale that Blink pulses
 * from and returns to. The button turns gray whenever buy mode or locking finds the player's cash
 * below the undo item's price.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndoBtn : MonoBehaviour {

    public UISprite btn_sprite;
    public UISprite buy_icon;
    public ClickSender click_sender;

    private Vector3 base_scale;

    private bool _buy_mode;


    /// <summary>
    /// click_sender is fetched before GrayMe, because GrayMe writes its is_locked flag. The fetched
    /// value replaces any value set in the inspector.
    /// </summary>
    void Awake () {        
        _buy_mode = false;

        buy_icon.enabled = false;

        click_sender = gameObject.GetComponent<ClickSender>();

        GrayMe (true, true);

        StartCoroutine (Init());
    }

    /// <summary>
    /// base_scale is set only here, after the first frame, and Blink depends on it.
    /// </summary>
    IEnumerator Init() {
        yield return new WaitForEndOfFrame();
        btn_sprite.MakePixelPerfect ();
        base_scale = btn_sprite.transform.localScale;
    }

    /// <summary>
    /// Only applies the gray tint. Turning it back to white is left to GrayMe(false).
    /// </summary>
    public void BuyMode() {  
        _buy_mode = true;
        buy_icon.enabled = true;
        buy_icon.MakePixelPerfect ();      
        ItemVO undo_vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
        if (PlayerModel.Instance.player.cash < undo_vo.price) TweenColor.Begin (btn_sprite.gameObject, 0.01f, Color.gray);
    }

    /// <summary>
    /// When true, the button is locked, the icon is shown and it turns gray if undo is
    /// unaffordable. With first set, the icon is hidden and gray is forced whatever the cash. When
    /// false, the button is unlocked and white, and the icon follows buy mode. Example: cash 5 and
    /// price 10 with GrayMe(true) gives locked, gray, icon shown.
    /// </summary>
    public void GrayMe(bool b, bool first = false) {
        if (b) {
            buy_icon.enabled = true;
            buy_icon.MakePixelPerfect ();

            ItemVO undo_vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
            if (PlayerModel.Instance.player.cash < undo_vo.price) TweenColor.Begin (btn_sprite.gameObject, 0.01f, Color.gray);
            if (first) {
                buy_icon.enabled = false;
                TweenColor.Begin (btn_sprite.gameObject, 0.01f, Color.gray);
            }
        }
        else {
            if (_buy_mode) {
                buy_icon.enabled = true;
                buy_icon.MakePixelPerfect ();
            } else {
                buy_icon.enabled = false;
            }
            TweenColor.Begin (btn_sprite.gameObject, 0.01f, Color.white);
        }
        click_sender.is_locked = b;
    }

    /// <summary>
    /// Switching buy mode off hides the icon but leaves the tint and the lock as they are.
    /// </summary>
    public void BuyMode(bool b) {
        _buy_mode = b;
        if (b) {
            buy_icon.enabled = true;
            buy_icon.MakePixelPerfect ();

            ItemVO undo_vo = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
            if (PlayerModel.Instance.player.cash < undo_vo.price) TweenColor.Begin (btn_sprite.gameObject, 0.01f, Color.gray);
        }
        else {
            buy_icon.enabled = false;
        }
    }

    /// <summary>
    /// Grows the button to 1.2 times its base scale over 0.2 s. ScaleBack then returns it over
    /// another 0.2 s and removes its own handler, so each call gives one pulse.
    /// </summary>
    public void Blink() {
        Vector3 v;
        v.x = base_scale.x*1.2f;
        v.y = base_scale.y*1.2f;
        v.z = base_scale.z*1.2f;
        TweenScale ts = TweenScale.Begin (btn_sprite.gameObject, 0.2f, v);
        ts.onFinished += ScaleBack;
    }

    void ScaleBack (UITweener ui_tween) {
        ui_tween.onFinished -= ScaleBack;
        Vector3 v;
        v.x = base_scale.x;
        v.y = base_scale.y;
        v.z = base_scale.z;
        TweenScale.Begin (btn_sprite.gameObject, 0.2f, v);
    }
}
