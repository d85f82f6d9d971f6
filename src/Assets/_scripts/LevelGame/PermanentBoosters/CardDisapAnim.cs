/*
 * Plays a one-shot sprite animation over a card, fades the card out through a UIPanel that Start
 * adds to it, and destroys both objects once the animation stops. Update checks the play state and
 * frame index every frame.
 */
using UnityEngine;

public class CardDisapAnim : MonoBehaviour 
{
	public UISprite animSprite;
	public UISpriteAnimation animAnim;
	
	[HideInInspector]
	public Card card;
	
	private bool started = false;
	
	private bool fading = false;
	
	private UIPanel cardPanel;
	
	void Start()
	{
		animSprite.MakePixelPerfect();
		animSprite.transform.localScale *= 1.5f;
		
		animAnim.Reset(0);
		started = true;
		
		cardPanel = card.gameObject.AddComponent<UIPanel>();		
		// Deactivating and then reactivating the card right after adding the panel re-runs its
		// enable logic with the panel in place.
		NGUITools.SetActive(card.gameObject, false);
		NGUITools.SetActive(card.gameObject, true);
		
		cardPanel.alpha = 1;
	}
	
	void Update()
	{
		if(started)
		{
			if(!animAnim.isPlaying)
			{
				Destroy(gameObject);
				Destroy(card.gameObject);
			}
		}
		
		if(!fading)
		{
			if(animAnim.mIndex == 3 && card != null && card.gameObject != null)
			{
				fading = true;
			}
		}
		
		if(fading)
		{
			// At 8 fps the alpha drops by 1 per second, so the card takes about one second to
			// vanish; at any other speed it drops by 5 per second.
			if(animAnim.framesPerSecond == 8)
			{
				cardPanel.alpha -= 1f * Time.deltaTime;
			}
			else 
			{
				cardPanel.alpha -= 5f * Time.deltaTime;
			}
		}
	}

	public void SetSpeed(int framesPerSecond)
	{
		animAnim.framesPerSecond = framesPerSecond;
	}
}
