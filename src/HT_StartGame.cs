/*
 * Clicking this object starts the game through the assigned controller.
 */
using UnityEngine;

public class HT_StartGame : MonoBehaviour {

	public HT_GameController gameController;

	void OnMouseDown () {
		gameController.StartGame();
	}
}
