/*
 * Forwards every "ButtonClick" from the debug HUD to its DefaultController as an "OnClick" UI
 * event with no payload.
 */
using UnityEngine;
using System.Collections.Generic; // For Dictionary

public class _CheatModeHudUIEvent : DRANETECEventReceiver {
    //Event Receiver Ex.

    //--
    public override void ReceivedEvent(string key, object data, params object[] args) {
        switch(key) {
            #region Promise: Should no Change the code block
            case "ButtonClick":
                // The clicked layout in data is not passed on, so the receiver cannot tell from
                // this event which button was pressed.
                SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClick", null));
                break;
            #endregion //End of Promise: Should no Change the code block.
            default:
                break;
        }
    }//End of ReceivedEvent().
}//End of ClassName.
