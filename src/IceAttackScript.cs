/*
 * Ice attack hit handling. One activation reacts to at most one collider: a following ally shows a
 * smack effect, and an enemy is destroyed. The flag resets on disable so a reactivated object can
 * hit again.
 */
using UnityEngine;

public class IceAttackScript : MonoBehaviour
{
    // Used to prevent original & particle prefabs to play the smack effect simultaneously
    private bool hasAlreadyHitSomething;
    private void OnDisable()
    {
        // Cleared on disable so the next activation starts able to hit again.
        hasAlreadyHitSomething = false;
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        if (hasAlreadyHitSomething) { return; }

        // Allies count only while following; a non-following ally leaves the flag unset, so a
        // later collider can still register.
        if (other.CompareTag("Ally"))
        {
            FollowerScript follower = other.GetComponent<FollowerScript>();
            
            if (follower.isFollowing)
            {
                SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL);
                SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject("smack_effect", PoolingManagerScript.ObjectType.EFFECT_OBJECT, other.transform.position);

                hasAlreadyHitSomething = true;
            }
        }
        
        else if (other.CompareTag("Enemy"))
        {
            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL);
            // Enemies are destroyed on contact, and the hit sound plays first.
            other.GetComponent<EnemyScript>().DestroyEnemy();

            hasAlreadyHitSomething = true;
        }
    }
}
