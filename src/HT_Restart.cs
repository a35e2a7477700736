/*
 * Clicking this object reloads the current scene by its index.
 */
using UnityEngine;

public class HT_Restart : MonoBehaviour {

	public void OnMouseDown () {
		Application.LoadLevel(Application.loadedLevel);
	}
}
