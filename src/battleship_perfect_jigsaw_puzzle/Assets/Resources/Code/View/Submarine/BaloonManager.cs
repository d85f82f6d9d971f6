/*
 * Animates a balloon-carried ship as it travels on the map from one level marker to another.
 * StartBaloon stores both marker positions, places the object at the source and hides the panel.
 * One frame later, Init picks the sprite and facing, places the bubble generator, and starts a
 * looping squash animation alongside a fade-in. Halfway through the fade the ship rises, the whole
 * object flies to the target, the ship drops, and the object fades, shrinks, shows the target
 * level and destroys itself. iTween "oncomplete" callbacks drive the steps by calling MainMove and
 * FinishMove by name on this object, so renaming either method breaks the chain.
 */
using UnityEngine;
using System.Collections;

public class BaloonManager : MonoBehaviour {

    public GameObject ship;
    public UISprite baloonTop;
    public UISprite baloonScrew;
    public UISprite baloonShadow;
    public UIPanel panel;

    public BubblesGeneratorSubmarineMap bubbleGenerator;

    private Vector3 fromPosition;
    private Vector3 toPosition;
    private Vector3 baloonTopBaseSize;

    private GameObject toLevelGo;

    private bool isFrontView;
    private bool isToRightView;
    
    /// <summary>
    /// Starts at alpha 0 so nothing shows until StartAnimation fades in. The source z is forced to
    /// -5, the same z MainMove gives the destination, so the flight keeps one z layer.
    /// </summary>
    public void StartBaloon(Transform toLevel, Transform fromLevel) {
        panel.alpha = 0;
        toPosition = toLevel.localPosition;
        toLevelGo = toLevel.gameObject;
        fromPosition = fromLevel.localPosition;
        fromPosition.z = -5;
        transform.localPosition = fromPosition;

        StartCoroutine(Init());
    }

    /// <summary>
    /// After waiting for the end of the current frame, the bubble generator gets depth 10 and a
    /// rear offset by default, or depth -1 and a different offset in front view. Offsets are scaled
    /// by dialogsMulty.
    /// </summary>
    IEnumerator Init() {
        yield return new WaitForEndOfFrame();

        MakeCorrectView();

        bubbleGenerator.depth = 10;
        bubbleGenerator.position = new Vector3(-23, 17, 0)*AppConfig.Instance.dialogsMulty;
        if (isFrontView) {
            bubbleGenerator.depth = -1;
            bubbleGenerator.position = new Vector3(10, 14, 0) * AppConfig.Instance.dialogsMulty;
        }
        
        bubbleGenerator.allowGeneration = true;

        // The ship's scale is captured before BaloonMorphing starts because every morph step adds
        // an offset to this base; capturing it later would stack the offsets.
        baloonTopBaseSize = ship.transform.localScale;
        StartCoroutine(BaloonMorphing());
        StartCoroutine(StartAnimation());
    }

    /// <summary>
    /// Front view means the source is higher than the target (moving down): the screw is hidden and
    /// the top sprite is swapped. Otherwise a side view is used. In front view, isToRightView is
    /// true when moving left; in side view, when moving right. In the other case the object is
    /// rotated 180° about Y to mirror it. Example: from (100, 50) to (0, 200) gives side view, and
    /// since 100 is not below 0 the object is flipped.
    /// </summary>
    void MakeCorrectView() {
        if (fromPosition.y > toPosition.y) {
            isFrontView = true;
            baloonScrew.enabled = false;
            baloonTop.spriteName = "ship_front";
            baloonTop.MakePixelPerfect();
        } else {
            isFrontView = false;
        }

        if (isFrontView) {
            if (fromPosition.x > toPosition.x) {
                isToRightView = true;
            } else {
                isToRightView = false;
                transform.eulerAngles = new Vector3(0, 180, 0);
            }
        } else {
            if (fromPosition.x < toPosition.x) {
                isToRightView = true;
            } else {
                isToRightView = false;
                transform.eulerAngles = new Vector3(0, 180, 0);
            }
        }

    Debug.Log("this.isFrontView = "+isFrontView + " | this.isToRightView = " + isToRightView);
    }

    /// <summary>
    /// Raises alpha by 0.1 per frame, from 0.1 to 1.0 over ten frames, and starts the ship's rise
    /// at the fifth step, when alpha is 0.5.
    /// </summary>
    IEnumerator StartAnimation()
    {
        for (int i = 1; i <= 10; i++)
        {
            yield return new WaitForEndOfFrame();
            panel.alpha = (float)i / 10;
            if (i == 5)
            {
                StartMoveToTop();
            }
        }
    }

    /// <summary>
    /// Plays the "baloon" clip only if the "Pop ups panel" controller has an audio source. It then
    /// lifts only the ship child by 30 * dialogsMulty over 1.5 s, after which MainMove runs.
    /// </summary>
    void StartMoveToTop() {
        GameObject pop_ups_go = GameObject.Find("Pop ups panel");
        PopUpsController pop_ups_controller = pop_ups_go.GetComponent<PopUpsController>();
        if (pop_ups_controller.Audio_Source)
        {
            pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("baloon"));
        }
        Hashtable settings = new Hashtable();
        Vector3 v = new Vector3(0, 30, 0)*AppConfig.Instance.dialogsMulty;
        settings.Add("position", v);
        settings.Add("isLocal", true);
        settings.Add("time", 1.5f);
        settings.Add("oncomplete", "MainMove");
        settings.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(this.ship, settings);
    }

    /// <summary>
    /// Moves the whole object, not just the ship, to the target at z -5. iTween uses a speed here
    /// instead of a time, so a longer flight takes longer.
    /// </summary>
    void MainMove() {
        Hashtable settings = new Hashtable();
        Vector3 pos = toPosition;
        pos.z = -5;
        settings.Add("position", pos);
        settings.Add("isLocal", true);
        settings.Add("speed", 40);
        settings.Add("oncomplete", "FinishMove");        
        settings.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(this.gameObject, settings);
    }

    /// <summary>
    /// The ship drops to 20 * dialogsMulty below the origin over 0.7 s while Finish runs at the
    /// same time.
    /// </summary>
    void FinishMove() {
        Hashtable settings = new Hashtable();
        Vector3 v = Vector3.zero - new Vector3(0, 20, 0)*AppConfig.Instance.dialogsMulty;
        settings.Add("position", v);
        settings.Add("isLocal", true);
        settings.Add("time", 0.7f);
        iTween.MoveTo(this.ship.gameObject, settings);
        StartCoroutine(Finish());
    }

    /// <summary>
    /// After 0.3 s, runs eleven steps of two frames each. Each step moves alpha from 1.0 down to 0
    /// and takes 0.1 off each scale axis, 1.1 in total. At alpha 0.5 the target level object is
    /// activated, and the balloon is destroyed once the loop ends.
    /// </summary>
    IEnumerator Finish()
    {
        yield return new WaitForSeconds(0.3f);
        for (int i = 10; i >= 0; i--)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            panel.alpha = (float)i / 10;
            this.transform.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
            if (i == 5)
            {
                NGUITools.SetActive(toLevelGo, true);
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Loops forever and stops only when the object is destroyed. Each step lasts two frames and
    /// offsets x and y by -0.01 * i * dialogsMulty; i goes up 0..9, then down 10..0. Example: with
    /// base (1,1,1) and dialogsMulty 1, the scale dips to (0.9, 0.9, 1) and returns. Z is never
    /// changed.
    /// </summary>
    IEnumerator BaloonMorphing() {
        while (true) {
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
            ship.transform.localScale = baloonTopBaseSize + new Vector3(-0.01f*i, -0.01f*i, 0)*AppConfig.Instance.dialogsMulty;
            yield return new WaitForEndOfFrame();
        }
        for (int i = 10; i >= 0; i--)
        {
            yield return new WaitForEndOfFrame();
            ship.transform.localScale = baloonTopBaseSize + new Vector3(-0.01f * i, -0.01f * i, 0) * AppConfig.Instance.dialogsMulty;
            yield return new WaitForEndOfFrame();
        }
        }
    }
}
