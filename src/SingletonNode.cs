using UnityEngine;

/// <summary>
/// Base of the scene's managers: Instance is the one live component of type T, looked up on first
/// use, and null while no such object exists.
/// </summary>
public class SingletonNode<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}
}
