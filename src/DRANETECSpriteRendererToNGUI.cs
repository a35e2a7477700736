/*
 * Copies the sprite of a SpriteRenderer into an NGUI UI2DSprite every frame and makes the renderer
 * transparent, so only the NGUI copy shows.
 */
using UnityEngine;

[RequireComponent(typeof(UI2DSprite))]
[RequireComponent(typeof(SpriteRenderer))]
public class DRANETECSpriteRendererToNGUI : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer sp;
    [SerializeField]
    private UI2DSprite nguisp;

    private void Awake()
    {
        sp.color = new Color(1f, 1f, 1f, 0f);
    }

    private void Update()
    {
        nguisp.sprite2D = sp.sprite;
    }
}
