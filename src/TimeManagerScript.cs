/*
 * Measures each frame's duration in real time into the static customDeltaTime, so the value
 * ignores Time.timeScale. CustomWaitForSeconds adds up these deltas, so its waits keep running
 * while the game is paused through the time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeManagerScript : MonoBehaviour
{
    private float previousTimeElapsed = 0;

    public static float customDeltaTime
    {
        get; private set;
    }

    void Awake()
    {
        // Seeding the previous time here makes the first delta measure from Awake rather than from
        // startup.
        previousTimeElapsed = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        float timeElapsed = Time.realtimeSinceStartup;
        customDeltaTime = Time.realtimeSinceStartup - previousTimeElapsed;
        previousTimeElapsed = timeElapsed;

        // A negative difference is clamped to zero so the delta never runs backwards.
        if (customDeltaTime < 0)
        {
            customDeltaTime = 0;
        }
    }

    public static IEnumerator CustomWaitForSeconds(float waitTime)
    {
        float currentTime = 0;
        while (currentTime < waitTime)
        {
            yield return null;
            // The delta is added after each yield, so a waitTime of 0 or less ends at once, while
            // any positive wait takes at least one frame. If no instance updates customDeltaTime,
            // it keeps its last value; while that is 0, the wait never ends.
            currentTime += customDeltaTime;
        }
    }
}
