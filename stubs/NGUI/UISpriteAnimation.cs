// Stand-in for NGUI's UISpriteAnimation (outside library, the game's modified copy: Reset(int) and a public mIndex): steps its
// sprite through the frame names at framesPerSecond. NGUI takes the frames from the atlas by name prefix; with no atlas here the
// scene setup fills spriteNames.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;
	public List<string> spriteNames = new List<string>();
	public int mIndex;
	float mDelta;
	bool mActive = true;

	public bool isPlaying { get { return mActive; } }

	void Update()
	{
		if (!mActive || spriteNames.Count < 2 || framesPerSecond <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		if (rate < mDelta)
		{
			mDelta = rate > 0f ? mDelta - rate : 0f;
			if (++mIndex >= spriteNames.Count)
			{
				mIndex = 0;
				mActive = loop;
			}
			if (mActive) ShowFrame();
		}
	}

	public void Reset(int index)
	{
		mActive = true;
		mIndex = index;
		mDelta = 0f;
		if (mIndex < spriteNames.Count) ShowFrame();
	}

	void ShowFrame()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null) return;
		sprite.spriteName = spriteNames[mIndex];
		sprite.MakePixelPerfect();
	}
}
