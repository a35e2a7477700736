/*
 * Moves the object toward the player's transform at a fixed speed, one step each frame. Start
 * builds the movement coroutine, MoveTowardsPlayer starts it, and disabling the object stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergyAttackScript : MonoBehaviour
{
    public Transform playerTransform;
    public float speed;

    private IEnumerator moveTowardsPlayerCoroutine;

    private void Start()
    {
        // One coroutine instance is created here and reused by MoveTowardsPlayer and OnDisable.
        moveTowardsPlayerCoroutine = MoveTowardsPlayerCoroutine();
    }

    private void OnDisable()
    {
        if (moveTowardsPlayerCoroutine != null)
        {
            StopCoroutine(moveTowardsPlayerCoroutine);
        }
    }

    private void MoveTowardsPlayer()
    {
        StartCoroutine(moveTowardsPlayerCoroutine);
    }

    private IEnumerator MoveTowardsPlayerCoroutine()
    {
        while (true)
        {
            yield return null;
            // MoveTowards limits each frame's step to speed × Time.deltaTime, so speed is in units
            // per second and the move stops on the target without overshooting.
            transform.position = Vector3.MoveTowards(transform.position, playerTransform.position, speed * Time.deltaTime);
        }
    }
}
