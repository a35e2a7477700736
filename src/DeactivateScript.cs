using UnityEngine;

//Attach to objects that you want to activate/deactivate with an animation
public class DeactivateScript : MonoBehaviour
{
    /// <summary>
    /// Called by name, typically from an animation event, to hide the object at the end of a clip.
    /// </summary>
    private void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
