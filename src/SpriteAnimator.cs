using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Animation that uses sprites or images as animation
/// *frames with a delay in between each frame
/// </summary>
public class SpriteAnimator : MonoBehaviour
{
    /// <summary>
    /// Delay between each *frame(sprite). Lower value means faster animation
    /// </summary>
    public float Delay = 1f;

    /// <summary>
    /// Determines if the animation would loop or not
    /// </summary>
    public bool Loop = true;

    /// <summary>
    /// Used for NGUI display since NGUI doesnt have Sprite Renderer
    /// </summary>
    [SerializeField]
    private UI2DSprite uiSprite;

    /// <summary>
    /// List of sprites for the animation
    /// </summary>
    [SerializeField]
    private List<Sprite> spriteList;

    /// <summary>
    /// Set only by Play, so Update does nothing until Play is called with at least one sprite.
    /// </summary>
    private bool allowStart;

    // Time accumulator
    private float time;

    // Running index of current image
    private int idx;

    /// <summary>
    /// Start the animation
    /// </summary>
    public void Play()
    {
        // With an empty list Play returns early and never sets the first sprite.
        if (spriteList.Count == 0)
        {
            return;
        }

        allowStart = true;

        // Shows frame 0 at once and starts its delay again, so a replay begins from the first
        // frame.
        idx = 0;
        time = 0f;
        uiSprite.sprite2D = spriteList[0];
    }


    /// <summary>
    /// Stop the animation
    /// </summary>
    public void Stop()
    {
        allowStart = false;
    }

    /// <summary>
    /// Updates the Animation SPrite
    /// </summary>
    private void Update()
    {
        if (!allowStart || spriteList.Count == 0)
        {
            return;
        }
        // Accumulate time

        time += TimeManagerScript.customDeltaTime;

        // The sprite is assigned only when the frame changes, not on every Update.
        bool nextIdx = false;

        // Determine if the *frame was already displayed enough with the given delay

        if (Mathf.Clamp(time / Delay, 0f, 1f) == 1f)
        {
            // Reset time accumulator
            time = 0f;

            // Determine if next index is still in the array bounds
            if (spriteList.Count - 1 > idx)
            {
                // Advances while idx is below the last index; for example 4 sprites give idx 0, 1,
                // 2, 3.
                idx++;
                nextIdx = true;
            }
            // Determine if the animation is looped
            else if (Loop == false)
            {
                // Without looping, the last sprite stays on screen and playback stops.
                allowStart = false;
            }
            else
            {
                // Reset the index to first
                idx = 0;
                nextIdx = true;
            }
        }

        // Update the *frame
        if (nextIdx)
        {
            uiSprite.sprite2D = spriteList[idx];
        }
    }
}
