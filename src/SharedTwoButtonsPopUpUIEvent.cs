/*
 * Resolves the two-button pop-up. Each choice pushes a view event, plays the decide clip and, if
 * CallBack is set, reports the choice as an int. Yes pushes OnOK and reports OK_OR_YES. No, a
 * background click and the back button all go through CloseButtonClick, which pushes OnClose and
 * reports NO_OR_CANCEL.
 */
using UnityEngine;
using System.Reflection;

public class SharedTwoButtonsPopUpUIEvent : DRANETECEventReceiver 
{
	public void CloseButtonClick(DRANETECController ui_controller)
	{
		// The event targets the ui_controller argument, but CallBack below is always read from
		// DefaultController.
		SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnClose"));

		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);
		
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);

		if((DefaultController as SharedTwoButtonsPopUpUIController).CallBack != null)
		{
			(DefaultController as SharedTwoButtonsPopUpUIController).CallBack((int)SharedTwoButtonsPopUpUIController.ButtonTypeEnum.NO_OR_CANCEL); 
		}
	}

	public void YesButtonClick(DRANETECController ui_controller)
	{
		// Pushes OnOK instead of OnClose before reporting 1 to CallBack.
		SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnOK"));
		
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);
		
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
		
		
		if((DefaultController as SharedTwoButtonsPopUpUIController).CallBack != null)
		{
			(DefaultController as SharedTwoButtonsPopUpUIController).CallBack((int)SharedTwoButtonsPopUpUIController.ButtonTypeEnum.OK_OR_YES);
		}
	}
	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch(key)
		{
		// A click outside the window is treated the same as the No button.
		case "BackColliderClicked":
			CloseButtonClick(DefaultController);
			break;
		case "ButtonClick":
			DRANETECLayoutBase layout = data as DRANETECLayoutBase;
			if(layout != null)
			{
				switch(layout.name)
				{
				case "OKButton":
					YesButtonClick(DefaultController);
					break;
				case "NoButton":
					CloseButtonClick(DefaultController);
					break;
				}
			}
			break;
		}
	}
}
