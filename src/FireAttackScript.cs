/*
 * Plays the fire-hit sound clip through the shared SoundManager.
 */
using UnityEngine;

public class FireAttackScript : MonoBehaviour
{
    protected void PlayFireSoundHit()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_FIRE_HIT);
    }
}
