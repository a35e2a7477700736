/*
 * Button handlers that push a named click event to a controller, log the call and play the decide
 * sound. The three public handlers take the target controller as an argument. ReceivedEvent
 * instead pushes OnStartClicked to DefaultController for every ButtonClick, whichever button was
 * clicked.
 */
using System;
using UnityEngine;

public class GamePlayUIUIEvent : DRANETECEventReceiver
{
    #region UIEvent

    public void StartButtonClick(DRANETECController ui_controller)
    {
        // Order is push, then log, then sound. The same order is used in all three handlers.
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnStartClicked"));
        // GetCurrentMethod().Name puts the handler's own name in the log line.
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    public void GarvevikLinkButtonClick(DRANETECController ui_controller)
    {
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnGarvevikLinkClicked"));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    public void CyLinkButtonClick(DRANETECController ui_controller)
    {
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnCyLinkClicked"));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

	#endregion
	
	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch(key)
		{
			case "ButtonClick":
				// The clicked layout in data is ignored, so any button routed here acts as the
				// start button. No log line is written.
				SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnStartClicked"));
                SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
				break;
		}
	}
}
