/*
 * Pans the camera with a single-finger drag while keeping it inside the active widget from
 * widgetList. When a touch begins, the current camera position and the touch point are recorded.
 * Each move turns the screen offset into a camera offset and applies it only if checkLimit accepts
 * the new position. FocusOnIndex changes the active widget and jumps the camera to its centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraPanning : MonoBehaviour {
	public float speed;
	private Vector3 oldTapPos;
	private Vector3 dragOrigin;
	
	private Vector3 move;

	[SerializeField]
	private List<UIWidget> widgetList;

	private int currentActivePosIdx = 0;

	void Awake() {
	}
	
	/// <summary>
	/// Accepts only when oldTapPos+move lies strictly inside the widget's rectangle, which is its
	/// localPosition plus or minus half its localSize. For a widget at (0,0) sized 200x100, x must
	/// fall in (-100,100) and y in (-50,50).
	/// </summary>
	private bool checkLimit(int active_id, Vector3 target_pos) {
		UIWidget active_widget = widgetList[active_id]; 

		if (oldTapPos.x+move.x> active_widget.transform.localPosition.x-(active_widget.localSize.x/2)) {
			if (oldTapPos.y+move.y > active_widget.transform.localPosition.y-(active_widget.localSize.y/2)) {
				if (oldTapPos.x+move.x < active_widget.transform.localPosition.x+(active_widget.localSize.x/2)) {
					if (oldTapPos.y+move.y < active_widget.transform.localPosition.y+(active_widget.localSize.y/2)) {
				  		return true;
					}					
				}			
			}
		}
		return false;
	}

	public void FocusOnIndex(int idx){
		currentActivePosIdx = idx;
		transform.localPosition = widgetList[idx].transform.localPosition;  		
	} 

	
	void Update()
	{
		if (Input.touchCount == 1) {
			if (Input.touches[0].phase == TouchPhase.Began) {
		
		
				oldTapPos = transform.localPosition;
				dragOrigin = Input.touches[0].position;
			}
			if (Input.touches[0].phase == TouchPhase.Moved)
			{
				Vector3 pos =	camera.ScreenToViewportPoint(dragOrigin -  (Vector3)Input.touches[0].position)	; 
				move = new Vector3(pos.x* speed * 1f/transform.lossyScale.x, pos.y* speed * 1f/transform.lossyScale.y, 0); 
				
				if (checkLimit(currentActivePosIdx,move)) {
					transform.localPosition = oldTapPos + move;	
				}
				
				
			}
		}
		
	}
}
