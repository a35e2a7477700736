using UnityEngine;
using System;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
/// \class DRANETECController
/// 
/// \ingroup classes
/// 
/// \brief Base controller class for all NGUI-based UI layout in Game
///
/// \date Jul 21, 2016
///////////////////////////////////////////////////////////////////////////////
[RequireComponent (typeof (DRANETECLayoutBase))]
public class DRANETECController : MonoBehaviour {

	public DRANETECLayoutBase 	TargetLayout;
	/// <summary>
	/// The transition controller may be left unset.
	/// </summary>
	public DRANETECTransition 	TransitionController; 	//NULL is valid at time. 
	public Action 			OnDestroyCB;

	protected UIWidget[] 	WidgetList = null;
	protected bool		 	IsNotUpdatedYet;

	///////////////////////////////////////////////////////////////////////////////
	private void Start() {
		IsNotUpdatedYet = true;

		// A subclass may fill WidgetList before Start, and then the child lookup is skipped.
		if (WidgetList == null) {
			WidgetList = GetComponentsInChildren<UIWidget>();
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	//update by GUI manager on option scene
	protected void UpdateAnchors(){
		if (WidgetList != null) {
			foreach (UIWidget w in WidgetList) {
				w.UpdateAnchors();
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	//this call is only animation were used
	public virtual void UpdateUI() {
		//calling by GUIMgr
	}

	///////////////////////////////////////////////////////////////////////////////
	//this call a message from script
	public virtual void DirectMessageInvoke(string key, Action notify_cb = null , Dictionary<string, object> param = null) {
		
		switch(key) {
			// Only "OnClose" is handled here; subclasses override this to handle other keys and
			// the param dictionary.
			case "OnClose":
			if (notify_cb != null) {
				notify_cb();
			}
				break;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	private void OnDestroy() {
		// This callback fires when the object is destroyed, so it must not use components of this
		// object.
		if (OnDestroyCB != null) {
			OnDestroyCB();
		}
	}
}
