/*
 * A potion item that makes the leader invincible for invincibilityLength and tells the stage UI
 * that a potion was used. Callers can use the public overload that takes a LeaderScript, which
 * also plays a reflect sound and fires the "isUsed" animator trigger. The collision override
 * instead gets the LeaderScript from the player's collider. PlayItemSoundEffect supplies the
 * pickup sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class PotionScript : ItemScript
{
    /// <summary>
    /// The value is static, so every potion passes the same duration to ActivateInvincibility.
    /// </summary>
    static float invincibilityLength = 5;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, 3.5f);
    }

    public void ActivateItemEffect(LeaderScript leaderScript)
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_REFLECT, 0, false, 1, 1,SoundClipData.ClipType.SE);
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["key"] = "Update.Potion.Auto.Used";
        // The "Update.Potion.Auto.Used" key in the message tells the StageState's UpdateGamePlayUI
        // handler which update to make.
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", param);
        animator.SetTrigger("isUsed");
        leaderScript.ActivateInvincibility(invincibilityLength);
    }

    protected override void ActivateItemEffect(Collider2D playerCollider)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["key"] = "Update.Potion.Auto.Used";
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", param);
        // The collider's object must carry a LeaderScript, because the next line calls it without
        // a null check.
        LeaderScript leaderScript = playerCollider.GetComponent<LeaderScript>();
        leaderScript.ActivateInvincibility(invincibilityLength);
    }

    protected override void PlayItemSoundEffect()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_GET_POTION, 0, false, 1, 1, SoundClipData.ClipType.SE);
    }
}
