using UnityEngine;

// Bubbles behind the map's ship: while allowGeneration is set, it adds a bubble (BubbleManagerMap prefab) at position every few frames.
public class BubblesGeneratorSubmarineMap : MonoBehaviour {

    public GameObject bubble_pf;
    public float interval = 0.15f;

    [HideInInspector]
    public bool allowGeneration;
    [HideInInspector]
    public int depth;
    [HideInInspector]
    public Vector3 position;

    float timeToNext;

    void Update () {
        if (!allowGeneration) return;
        // timeToNext starts at 0, so a bubble comes on the first allowed frame. After that there
        // is one every interval seconds, and never more than one per frame.
        timeToNext -= Time.deltaTime;
        if (timeToNext > 0) return;
        timeToNext = interval;

        GameObject go = NGUITools.AddChild(gameObject, bubble_pf);
        go.transform.localPosition = position;
        BubbleManagerMap bubble = go.GetComponent<BubbleManagerMap>();
        // The int overload of Random.Range excludes its maximum, so bubbleType is 1, 2 or 3.
        bubble.bubbleType = Random.Range(1, 4);
        bubble.bubbleDepth = depth;
        NGUITools.SetActive(go, true);
    }
}
