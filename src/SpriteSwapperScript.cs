/*
 * Every swapInterval seconds, sets every listed renderer to the current one of the first two
 * animation frames and then flips the index.
 */
using UnityEngine;

public class SpriteSwapperScript : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer[] spriteRenderers;
    public Sprite[] animationFrames;
    private int frameIndex;
    public float swapInterval;

    // Use this for initialization
    void Start()
    {
        // Starting at 1 means the first swap shows frame 1, followed by 0, 1, 0 and so on.
        frameIndex = 1;
        InvokeRepeating("SwapSprite", swapInterval, swapInterval);
    }

    private void SwapSprite()
    {
        for (int i = 0; i < spriteRenderers.Length; ++i)
        {
            spriteRenderers[i].sprite = animationFrames[frameIndex];
        }
        // Because of the modulo 2, only the first two frames are ever shown, however many are
        // assigned.
        frameIndex = (frameIndex + 1) % 2;
    }
}
