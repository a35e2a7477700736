/*
 * Closes the trophy detail popup, either from a direct button call or from a "ButtonClick" event
 * raised by a layout named "BackBtn".
 */
using UnityEngine;
using System.Collections.Generic; // For Dictionary

public class TrophyDetailPopUpUIEvent : DRANETECEventReceiver {
    //Event Receiver Ex.

    //--
    public void CloseButtonClick()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
        (DefaultController as TrophyDetailPopUpUIController).OnPopUpClosed();
        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
    }

    //--
    public override void ReceivedEvent(string key, object data, params object[] args) {
        switch(key) {
            #region Promise: Should no Change the code block
            case "ButtonClick":
                // Only a DRANETECLayoutBase payload is handled. Any other payload, or a layout
                // with another name, is ignored without an error.
                DRANETECLayoutBase cglayout = data as DRANETECLayoutBase;
                if(cglayout!=null)
                {
                    switch(cglayout.name)
                    {
                        case "BackBtn":
                        CloseButtonClick();
                        break;
                    }
                }
                break;
            #endregion //End of Promise: Should no Change the code block.
            default:
                break;
        }
    }//End of ReceivedEvent().


}
