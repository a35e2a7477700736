/*
 * Closes the one-button text pop-up. The OK button goes through CloseButtonClick, which pushes
 * OnClose, plays the decide clip and then invokes CompleteCB if it is set. A background click only
 * pushes OnClose.
 */
using UnityEngine;
using System.Reflection;

public class SharedTextPopUpUIEvent : DRANETECEventReceiver
{

	public void CloseButtonClick(DRANETECController ui_controller)
	{
		SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnClose"));
		
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);
		
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);

		// The callback is read from DefaultController, not from the ui_controller argument that
		// received OnClose.
		if((DefaultController as SharedTextPopUpUIController).CompleteCB != null)
		{
			(DefaultController as SharedTextPopUpUIController).CompleteCB();
		}
	}
	
	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch(key)
		{
		case "BackColliderClicked":
			// This path plays no sound and does not run CompleteCB.
			SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClose"));
			break;
		case "ButtonClick":
			DRANETECLayoutBase layout = data as DRANETECLayoutBase;
			if(layout != null)
			{
				switch(layout.name)
				{
				case "OKButton":
					CloseButtonClick(DefaultController);
					break;
				}
			}
			break;
		}
	}
}
