using UnityEngine;

/// <summary>
/// UI sprite animation.
/// </summary>
public class SpriteAnimatorEx2 : MonoBehaviour {

	/// <summary>
	/// The frames.
	/// </summary>
	public Sprite[] frames;

	SpriteRenderer mUnitySprite;
	UI2DSprite mNguiSprite;

	/// <summary>
	/// The index.
	/// </summary>
	private int mIndex = 0;

	/// <summary>
	/// Defaults to false, so unlike SpriteAnimatorEx a single pass stops on the last frame.
	/// </summary>
	public bool Loop = false;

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

	/// <summary>
	/// Playback starts false; Play or ReStart must be called before Update animates anything.
	/// </summary>
	private bool isPlaying;

	// Initialization Method
	void Start ()
	{
		mUnitySprite = GetComponent<SpriteRenderer>();
		mNguiSprite = GetComponent<UI2DSprite>();
	}

	/// <summary>
	/// Sets the sprite.
	/// </summary>
	/// <param name="idx">Index.</param>
	public void SetSprite(int idx)
	{
		// frames[idx] is not bounds-checked, so idx must lie within 0 to frames.Length - 1.
		if(mUnitySprite != null)
		{
			mUnitySprite.sprite = frames[idx];
		}
		else if(mNguiSprite != null)
		{
			mNguiSprite.nextSprite = frames[idx];
		}			
	}

	public void Play()
	{
		ReStart();
	}

	public void Stop()
	{	
		isPlaying = false;
	}
	/// <summary>
	/// Restart this instance.
	/// </summary>
	public void ReStart()
	{
		mIndex = 0;
		time = 0f;
		isPlaying = true;
		// The first frame shows at once instead of the last frame of the previous run.
		if(frames != null && frames.Length > 0)
		{
			SetSprite(0);
		}
	}
		
	// Update Method
	void Update ()
	{
		if(!isPlaying)
		{
			return;
		}
		if (delay != 0f && frames != null && frames.Length > 0 && isPlaying)
		{	
			time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			
			// Determine if the *frame was already displayed enough with the given delay
			if (Mathf.Clamp(time / delay, 0f, 1f) == 1f)
			{
				mIndex++;
				// Without Loop, reaching the end returns before time is reset and the last frame
				// stays shown. isPlaying remains true, so this check runs again each later frame.
				if(mIndex >= frames.Length && !Loop)
				{
					return;
				}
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
