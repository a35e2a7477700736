/*
 * Sets the camera's pixel rectangle to one third of the shorter screen side in height, 19/18 of
 * that in width, offset from the top-left corner.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NormalizeViewportScript : MonoBehaviour
{
	[Range(0.0f, 50.0f)]
    public int xPositionInPixels, yPositionInPixels;

    // Use this for initialization
    void Start ()
    {
        float viewportLength = Mathf.Min(Screen.width, Screen.height) / 3.0f;
        float cameraWidth = viewportLength * 19.0f/18.0f;
		camera.pixelRect = new Rect(xPositionInPixels, Screen.height - viewportLength - yPositionInPixels,
            cameraWidth, viewportLength);
    }
}
