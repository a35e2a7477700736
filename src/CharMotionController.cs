/*
 * Moves a character along its local x axis while the Animator's IsWalking flag is set, scaled by
 * the WalkSpeed float and TimeManagerScript.customDeltaTime. The walk methods record the
 * direction, fire a direction trigger and raise IsWalking; StopWalk clears the flag, which halts
 * movement on the next animator move callback.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CharMotionController : MonoBehaviour
{

    private bool allowRun;
    private Animator animator;
    private bool directionLeft;
    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void OnAnimatorMove()
    {

        float walkingSpeed = 1f;

        if (animator.GetBool("IsWalking"))
        {
            Vector3 v = transform.localPosition;
            if (!directionLeft)
            {
                walkingSpeed = 1f;
            } else
            {
                walkingSpeed = -1f;
            }
            // With WalkSpeed 2 and a step of 0.5 while facing left, x drops by 1.
            v.x += walkingSpeed * animator.GetFloat("WalkSpeed") * TimeManagerScript.customDeltaTime;
            transform.localPosition = v;
        }
    }

    public void WalkLeft()
    {
        // Repeat calls while walking are ignored, so the trigger fires only on a direction change
        // or a new start.
        if (directionLeft == true && animator.GetBool("IsWalking")) return;

        directionLeft = true;
        animator.SetTrigger("LeftWalk");
        animator.SetBool("IsWalking", true);

    }

    public void WalkRight()
    {
        // This guard works like the one in WalkLeft, but for walking right.
        if (directionLeft == false && animator.GetBool("IsWalking")) return;

        directionLeft = false;
        animator.SetTrigger("RightWalk");
        animator.SetBool("IsWalking", true);
    }

    public void StopWalk()
    {
        animator.SetBool("IsWalking", false);
    }
}
