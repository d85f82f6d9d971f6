using UnityEngine;

public class BubbleManagerMap : MonoBehaviour {

    public UISprite bubbleSprite;
    [HideInInspector]
    public int bubbleType;
    [HideInInspector]
    public int bubbleDeep;

    Transform bubbleTransform;
    float bubbleSpeed;
    float totalHeight;
    bool allowMove;
    float lastXdelta = -0.5f;

    // Use this for initialization
    void Start () {
        bubbleSprite.spriteName = "boat_bubble_" + bubbleType.ToString();
        bubbleSprite.MakePixelPerfect();
        bubbleSprite.depth = bubbleDeep;
        if (bubbleDeep == 10) {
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
            float movetToUp = Time.deltaTime * bubbleSpeed;
            float deltaMoveLeftRight = 0;
            if (Random.Range(1, 10) > 6) {
                deltaMoveLeftRight = lastXdelta * -1;
                lastXdelta = deltaMoveLeftRight;
            }
            bubbleTransform.localPosition += new Vector3(deltaMoveLeftRight, movetToUp, 0);
            totalHeight += movetToUp;
            if (totalHeight > (150 + Random.Range(10, 50))*AppConfig.Instance.dialogsMulty) Destroy(gameObject);
        }	
	}
}
