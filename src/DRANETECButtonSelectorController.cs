/*
 * Makes a UI button selectable inside a group kept by ButtonSelectorManager. It registers with the
 * manager while enabled and turns clicks into "ButtonClick" events or activation requests.
 * SetActive and SetDeactive switch its selected state. While the button is active and in focus, a
 * coroutine fades the pointer in and out. Update and that coroutine both write the pointer alpha
 * every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
/// \class DRANETECButtonSelectorController
/// 
/// \ingroup classes
/// 
/// \brief a component for the interactable UI button
///
/// \date Jan 6, 2016
///////////////////////////////////////////////////////////////////////////////
[RequireComponent(typeof(DRANETECLayoutBase))]
public class DRANETECButtonSelectorController : MonoBehaviour {

	public bool 			ActiveByDefault;
	/// <summary>
	/// When set, a click on an inactive button only asks for activation, and the event is sent only
	/// once the button is active; when clear, every click sends the event.
	/// </summary>
	public bool				SelectionMode;
	/// <summary>
	/// Also requests activation on the same click that sends the event.
	/// </summary>
	public bool				OneTapSelect;

	public string 			GroupID = "Default";
	public bool 			AnimateMode = true;
	/// <summary>
	/// Seconds for one pointer fade from 0 to 1 or back, so a full blink cycle takes twice this.
	/// </summary>
	public float 			BlinkSpeed = 2.0f;

	[SerializeField]
	private DRANETECLayoutBase 	theLayout;
	[SerializeField]
	private DRANETECLayoutBase 	thePointer;

	[SerializeField]
	private DRANETECController 	defaultUIController;

	private bool 			isActive;
	private bool 			isOutFocus = false;

	private bool 			isAnimating = false;

	///////////////////////////////////////////////////////////////////////////////
	public void SetFocus(bool val = false){
		// SetFocus(false), the default, marks the button out of focus and stops blinking. That
		// ends a running blink loop and makes clicks in selection mode do nothing.
		isOutFocus = !val; 
		AnimateMode = val; 
	}

	///////////////////////////////////////////////////////////////////////////////
	private void OnEnable() {

		if (SingletonNode<ButtonSelectorManager>.Instance == null) {
			return;
		}

		SingletonNode<ButtonSelectorManager>.Instance.RegisterSelector(this);
	}

	///////////////////////////////////////////////////////////////////////////////
	private void OnDisable() {

		// The blink coroutine stops with the object, so the next SetActive may start it again.
		isAnimating = false;

		if (SingletonNode<ButtonSelectorManager>.Instance == null) {
			return;
		}

		SingletonNode<ButtonSelectorManager>.Instance.UnregisterSelector(this);
	}
	
	///////////////////////////////////////////////////////////////////////////////
	public void SetActive() {
		AnimateMode = true;
		isOutFocus = false;
		isActive = true;
		theLayout.SetAlpha(1.0f);
		thePointer.SetAlpha(1.0f);
		// If a blink loop is already running, the coroutine returns at once, so repeated SetActive
		// calls don't stack blinks.
		StartCoroutine(animateTargetLayout());
	}
	
	///////////////////////////////////////////////////////////////////////////////
	public void SetDeactive() {
		isActive = false;
		thePointer.SetAlpha(0.0f);
		theLayout.SetAlpha(1.0f);
		
	}

	///////////////////////////////////////////////////////////////////////////////
	private IEnumerator animateTargetLayout() {
		
		if (isActive && AnimateMode && isAnimating == false) {

			float 			timer = 0;
			bool 			flip = true;

			isAnimating = true;
			
			while (isActive && !isOutFocus) {
				// Advances by TimeManagerScript.customDeltaTime rather than Unity's frame time.
				timer += TimeManagerScript.customDeltaTime;
				// With BlinkSpeed 2 and 0.5 s elapsed, val is 0.25. The pointer is then at 0.25
				// alpha while fading in, or 0.75 while fading out.
				float val = Mathf.Clamp(timer / BlinkSpeed, 0, 1);
				thePointer.SetAlpha(flip? val : 1-val);

				// The clamp makes val reach exactly 1 once the timer passes BlinkSpeed, which
				// flips the direction and restarts the timer.
				if (val == 1.0f) {
					flip = !flip;
					timer = 0;
				}
				yield return null;
			}

			isAnimating = false;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	private void Update() {

		if(!isActive || !AnimateMode){
			theLayout.SetAlpha(1.0f);
		}

		// The pointer is reset every frame. While the button is active, the blink coroutine
		// resumes after Update and writes its own value over this one.
		if(isActive){
			thePointer.SetAlpha(1.0f);
		}else{
			thePointer.SetAlpha(0.0f);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public void ReceivedClickEvent(DRANETECEventReceiver even_receiver) {

		if (SelectionMode) {

			if(isOutFocus){
				return;
			}

			if(isActive) {
				even_receiver.ReceivedEvent("ButtonClick", theLayout);
			}else{
				// An inactive button only asks the manager to activate it; the event is sent on a
				// later click, once the button is active.
				SingletonNode<ButtonSelectorManager>.Instance.RequestActive(this);
			}
		}else {
			even_receiver.ReceivedEvent("ButtonClick", theLayout);
			
			if(OneTapSelect){
				SingletonNode<ButtonSelectorManager>.Instance.RequestActive(this);
			}
		}
	}
	
	///////////////////////////////////////////////////////////////////////////////
	public void ReceivedClickEventListItem(DRANETECEventReceiver even_receiver, DRANETECListItem list_item) {
		
		if (SelectionMode) {
			
			if(isOutFocus){
				return;
			}
			
			// For list items, OneTapSelect lets an inactive button send the event on its first
			// click, right after it requests activation.
			if(isActive || OneTapSelect) {
				if(OneTapSelect){
					SingletonNode<ButtonSelectorManager>.Instance.RequestActive(this);
				}
				even_receiver.ReceivedEvent("ButtonClick", theLayout ,list_item);
			}else{
				SingletonNode<ButtonSelectorManager>.Instance.RequestActive(this);
			}
		}else {
			
			if(OneTapSelect){
				SingletonNode<ButtonSelectorManager>.Instance.RequestActive(this);
			}
			even_receiver.ReceivedEvent("ButtonClick", theLayout ,list_item);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public bool IsOutOfFocus(){
		return isOutFocus;
	}
	
	
}
