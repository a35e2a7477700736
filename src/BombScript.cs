/*
 * Clears enemies inside a fixed circle around the bomb when the item is used. Both entry points
 * first tell the stage UI that the bomb was used, then run the same sweep. The overload that takes
 * a leader also plays a reflect sound and triggers the used animation. The base item override,
 * driven by a player collider, does only the sweep and UI message.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombScript : ItemScript
{
    /// <summary>
    /// Radius in world units, shared by the gizmo and both overlap sweeps, so the editor's wire
    /// sphere shows exactly the area that gets cleared.
    /// </summary>
    private static float bombRadius = 3.5f;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, bombRadius);
    }

    public void ActivateItemEffect(LeaderScript leaderScript)
    {
        SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_REFLECT, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);

        var param = new Dictionary<string,object>();
        param["key"] = "Update.Bom.Auto.Used";
        GameRoot.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", param);


        animator.SetTrigger("isUsed");

        // Only colliders tagged Enemy get DestroyEnemy through SendMessage; anything else inside
        // the circle is left alone.
        Collider2D[] lHitColliders = Physics2D.OverlapCircleAll(transform.position, bombRadius);
        for (int i = 0; i < lHitColliders.Length; i++) {
            if (lHitColliders[i].CompareTag("Enemy")) {
                lHitColliders[i].SendMessage("DestroyEnemy");
            }
        }
    }

    protected override void ActivateItemEffect (Collider2D playerCollider)
    {
        var param = new Dictionary<string,object>();
        param["key"] = "Update.Bom.Auto.Used";
        GameRoot.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", param);
        
        Collider2D[] lHitColliders = Physics2D.OverlapCircleAll(transform.position, bombRadius);
        for (int i = 0; i < lHitColliders.Length; i++) {
            if (lHitColliders[i].CompareTag("Enemy")) {
                lHitColliders[i].SendMessage("DestroyEnemy");
            }
        }
    }


    protected override void PlayItemSoundEffect()
    {
        SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_EXPLOSION, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);
    }

}
