/*
 * At start, marks its own cell in the shared grid as an obstacle using the leader's mapping:
 * position (3,-5) sets grid[4,2].
 */
using UnityEngine;

public class ObstacleScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        int arrayX = (int)transform.position.x - 1;
        int arrayY = -(int)transform.position.y - 1;

        GameManagerScript.grid[arrayY, arrayX].obstacle = 1;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, 0.2f);
    }
}
