/*
 * A single bubble sprite that rises and then removes itself. bubbleType must be set before Start,
 * because it picks the sprite name and sets the speed bonus. Start randomizes speed and scale.
 * Update moves the bubble up at that speed with occasional one-unit sideways jitter and destroys
 * it after it has risen 70% of the screen height in pixels.
 */
using UnityEngine;

public class BubbleManager : MonoBehaviour {

    public UISprite bubbleSprite;
    [HideInInspector]
    public int bubbleType;

    Transform bubbleTransform;
    float bubbleSpeed;
    float totalHeight;
    bool allowMove;
    float lastXdelta = -1;

    // Use this for initialization
    void Start () {
        bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
        bubbleSprite.MakePixelPerfect();
        bubbleSprite.enabled = true;
        // The integer Random.Range(1, 10) returns 1 to 9, so "> 5" adds the bonus in 4 of 9 cases
        // and "> 7" below in 2 of 9. Example: with type 2, speed can reach 100 + 100 + 100.
        bubbleSpeed = Random.Range(60f, 100f);
        if (Random.Range(1, 10) > 5) {
            bubbleSpeed += 50 * bubbleType;
        }
        bubbleTransform = bubbleSprite.transform;
        bubbleTransform.localScale *= Random.Range(1f, 1.4f);
        if (Random.Range(1, 10) > 7) {
            bubbleTransform.localScale *= 1.5f;
            bubbleSpeed += 50 * bubbleType;
        }
        allowMove = true;
    }
	
	// Update is called once per frame
	void Update () {
	    if (allowMove) {
            float moveUp = Time.deltaTime * bubbleSpeed;
            float deltaMoveLeftRight = 0;
            // In 3 of 9 frames the sideways step flips sign. lastXdelta starts at -1, so the steps
            // go +1, -1, +1 and the bubble never drifts more than one unit off its line.
            if (Random.Range(1, 10) > 6) {
                deltaMoveLeftRight = lastXdelta * -1;
                lastXdelta = deltaMoveLeftRight;
            }
            bubbleTransform.localPosition += new Vector3(deltaMoveLeftRight, moveUp, 0);
            totalHeight += moveUp;
            if (totalHeight > Screen.height*0.7f) Destroy(gameObject);
        }	
	}
}
