using UnityEngine;

/// <summary>
/// UI sprite animation.
/// </summary>
public class SpriteAnimatorEx : MonoBehaviour {

	/// <summary>
	/// The frames.
	/// </summary>
	public Sprite[] frames;

	/// <summary>
	/// Only one renderer is driven; the SpriteRenderer wins when both are found in Start.
	/// </summary>
	SpriteRenderer mUnitySprite;
	UI2DSprite mNguiSprite;

	/// <summary>
	/// The index.
	/// </summary>
	private int mIndex = 0;

	/// <summary>
	/// The delay.
	/// </summary>
	public float delay = 1f;

	// Time accumulator
	private float time;

	/// <summary>
	/// The ignore time scale.
	/// If true, the animation will keep playing after paused.
	/// </summary>
	public bool ignoreTimeScale = true;

	// Initialization Method
	void Start ()
	{
		mUnitySprite = GetComponent<SpriteRenderer>();
		mNguiSprite = GetComponent<UI2DSprite>();
	}

	/// <summary>
	/// Restart this instance.
	/// </summary>
	public void ReStart()
	{
		// Only rewinds the counters; the displayed sprite is updated on the next frame advance.
		mIndex = 0;
		time = 0f;
	}
		
	// Update Method
	void Update ()
	{
		// A zero delay disables playback and avoids dividing by zero.
		if (delay != 0f && frames != null && frames.Length > 0)
		{	
			time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			
			// Determine if the *frame was already displayed enough with the given delay
			if (Mathf.Clamp(time / delay, 0f, 1f) == 1f)
			{
				// Incremented before display, so the first change shows frame 1 and frame 0
				// appears only after wrap-around; the modulo below keeps the index inside the
				// array.
				mIndex++;
				// Reset time accumulator
				time = 0f;

				// Update the *frame
				if(mUnitySprite != null)
				{
					mUnitySprite.sprite = frames[mIndex % frames.Length];
				}
				else if(mNguiSprite != null)
				{
					mNguiSprite.nextSprite = frames[mIndex % frames.Length];
				}
			}
		}
	}
}
