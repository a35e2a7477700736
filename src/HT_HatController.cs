/*
 * Moves the hat horizontally to follow the mouse once control is toggled on, clamped so the hat
 * stays within the screen width.
 */
using UnityEngine;

public class HT_HatController : MonoBehaviour {

	public Camera cam;

	private float maxWidth;

	private bool canControl;

	void Start () {
		if(cam == null) {
			cam = Camera.main;
		}

		Vector3 upperCorner = new Vector3(Screen.width, Screen.height, 0);
		Vector3 targetWidth = cam.ScreenToWorldPoint(upperCorner);
		float hatWidth = renderer.bounds.extents.x;
		// maxWidth is the screen edge in world units minus the hat's half width; for example, an
		// edge at 8 and a half width of 1 gives a range of -7 to 7.
		maxWidth = targetWidth.x - hatWidth;

		canControl = false;
	}

	void FixedUpdate () {
		if(canControl) {
			Vector3 rawPosition = cam.ScreenToWorldPoint(Input.mousePosition);
			// Only x follows the mouse; y and z are pinned to 0.
			Vector3 newPosition = new Vector3(rawPosition.x, 0, 0);
			float clampPos = Mathf.Clamp(newPosition.x, -maxWidth, maxWidth);
			newPosition = new Vector3(clampPos, newPosition.y, newPosition.z);

			rigidbody2D.MovePosition(newPosition);
		}
	}

	public void ToggleControl (bool toggle) {
		canControl = toggle;
	}
}
