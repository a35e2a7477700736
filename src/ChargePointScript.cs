/*
 * Charge points form a chain linked through nextChargePointScript, and activity passes along it
 * one point at a time. Start only paints each point's sprite, minimap icon and particles white or
 * dimmed according to isActive. ActivateNextChargePoint runs when the leader touches a point: it
 * dims and disables that point, then lights and enables the next.
 */
using UnityEngine;

public class ChargePointScript : MonoBehaviour {
    public ChargePointScript nextChargePointScript;
    public bool isActive;
    public SpriteRenderer spriteRenderer;
    public Animator animator;
    public Collider2D collider2D;
    public SpriteRenderer particlesSpriteRenderer;
    public SpriteRenderer minimapIconSpriteRenderer;
    public GameObject sparkleEffect;
    private static Color deactivatedColor = new Color(1, 0, 185/255f);
    private static Color halfTransparent = new Color(1f, 1f, 1f, 0.5f);

    /// <summary>
    /// Start sets colours only; each collider keeps its scene state until ActivateNextChargePoint
    /// changes it.
    /// </summary>
    void Start () {
        //loads active charge point
        if(isActive){
            spriteRenderer.color = Color.white;
            minimapIconSpriteRenderer.color = Color.white;
            particlesSpriteRenderer.color = Color.white;
        }else{
            spriteRenderer.color = deactivatedColor;
            minimapIconSpriteRenderer.color = Color.red;
            particlesSpriteRenderer.color = halfTransparent;
        }
    }
    
    public void ActivateNextChargePoint ()
    {
        isActive = false;
        spriteRenderer.color = deactivatedColor;
        minimapIconSpriteRenderer.color = Color.red;
        particlesSpriteRenderer.color = halfTransparent;
        // Disabling the collider stops a used point from triggering again.
        collider2D.enabled = false;
        sparkleEffect.SetActive(true);
        
        // With no next point the chain ends here; LeaderBossScript treats a null next point as the
        // signal to allow one attack on the boss.
        if(nextChargePointScript != null){
            nextChargePointScript.isActive = true;
            nextChargePointScript.spriteRenderer.color = Color.white;
            nextChargePointScript.minimapIconSpriteRenderer.color = Color.white;
            nextChargePointScript.particlesSpriteRenderer.color = Color.white;
            nextChargePointScript.collider2D.enabled = true;
        }
    }
}
