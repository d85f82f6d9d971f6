/*
 * Plays a sprite animation once at 1.2 times its pixel-perfect size and destroys its own object
 * when the animation stops playing; SetSpeed changes the frame rate.
 */
using UnityEngine;

public class CardMatchAnim : MonoBehaviour 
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
		animSprite.transform.localScale *= 1.2f;
		
		animAnim.Reset(0);
		started = true;
	}
	
	void Update()
	{
		if(started)
		{
			if(!animAnim.isPlaying)
			{
				Destroy(gameObject);
			}
		}
	}
	
	public void SetSpeed(int framesPerSecond)
	{
		animAnim.framesPerSecond = framesPerSecond;
	}
}
