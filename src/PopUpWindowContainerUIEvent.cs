/*
 * Closes the container's active pop-up. A background click sends OnClose to that pop-up, and only
 * the completion callback then pushes OnClose for the container and logs.
 */
using UnityEngine;
using System.Reflection;

public class PopUpWindowContainerUIEvent : DRANETECEventReceiver
{
	public void CloseButtonClick()
	{
		(DefaultController as PopUpWindowContainerUIController).ActivePopUp.DirectMessageInvoke("OnClose",
			()=>
			{
				// Runs inside the callback given to DirectMessageInvoke, not straight after that
				// call.
				SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClose"));
				HelperTools.DebugLog(
					string.Format("{0} :p[{1}::{2}] ActivePopUp:{3}", 
						System.DateTime.UtcNow, 
						GetType().Name, 
						MethodBase.GetCurrentMethod().Name,
						(DefaultController as PopUpWindowContainerUIController).ActivePopUp.name), 
					(int)HelperTools.DebugLogLevel.LEVEL_0);
			}
		);
	}

	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch(key)
		{
		case "BackColliderClicked":
			CloseButtonClick();
			break;
		}
	}
}
