/*
 * A map version of the rising bubble. It also takes a sprite depth from bubbleDepth, rises more
 * slowly (50 to 70 plus 10 per type), jitters by ±0.5, and is destroyed after a height picked anew
 * each frame. bubbleType and bubbleDepth must be set before Start.
 */
using UnityEngine;

public class BubbleManagerMap : MonoBehaviour {

    public UISprite bubbleSprite;
    [HideInInspector]
    public int bubbleType;
    [HideInInspector]
    public int bubbleDepth;

    Transform bubbleTransform;
    float bubbleSpeed;
    float totalHeight;
    bool allowMove;
    float lastXdelta = -0.5f;

    // Use this for initialization
    void Start () {
        bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
        bubbleSprite.MakePixelPerfect();
        // Depth 10 also moves the bubble 4 units back in local z. Other depths leave z unchanged.
        bubbleSprite.depth = bubbleDepth;
        if (bubbleDepth == 10) {
            transform.localPosition -= new Vector3(0, 0, 4);
        }
        bubbleSprite.enabled = true;
        bubbleSpeed = Random.Range(50f, 70f);
        if (Random.Range(1, 10) > 6) {
            bubbleSpeed += 10 * bubbleType;
        }
        bubbleTransform = bubbleSprite.transform;
        bubbleTransform.localScale *= Random.Range(1f, 1.4f);
        if (Random.Range(1, 10) > 7) {
            bubbleTransform.localScale *= 1.5f;
            bubbleSpeed += 10 * bubbleType;
        }
        allowMove = true;
    }
	
	// Update is called once per frame
	void Update () {
	    if (allowMove) {
            float moveUp = Time.deltaTime * bubbleSpeed;
            float deltaMoveLeftRight = 0;
            if (Random.Range(1, 10) > 6) {
                deltaMoveLeftRight = lastXdelta * -1;
                lastXdelta = deltaMoveLeftRight;
            }
            bubbleTransform.localPosition += new Vector3(deltaMoveLeftRight, moveUp, 0);
            totalHeight += moveUp;
            // The limit is drawn again every frame, from 160 to 209 times dialogsMulty, since the
            // integer range 10..50 excludes 50. This makes the exact height where bubbles vanish
            // vary.
            if (totalHeight > (150 + Random.Range(10, 50))*AppConfig.Instance.dialogsMulty) Destroy(gameObject);
        }	
	}
}
