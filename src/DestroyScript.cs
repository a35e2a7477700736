/*
 * Hands its own GameObject back to the shared pool from a parameterless private method, so the
 * object is pooled rather than destroyed outright.
 */
using UnityEngine;

public class DestroyScript : MonoBehaviour
{
    private void Destroy()
    {
        SingletonNode<PoolingManagerScript>.Instance.DestroyPooledObject(this.gameObject);
    }
}
