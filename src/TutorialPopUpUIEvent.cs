/*
 * Forwards tutorial popup actions. Paging calls go straight to the TutorialPopUpUIController.
 * Closing plays the cancel sound and pushes an "OnBack" event to DefaultController instead of
 * closing the popup here.
 */
using UnityEngine;
using System.Collections.Generic; // For Dictionary

public class TutorialPopUpUIEvent : DRANETECEventReceiver {
    //Event Receiver Ex.

    public void CloseButtonClick()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
        // The popup is not closed by this class. It only queues "OnBack" for whatever handles
        // events on DefaultController.
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnBack", null));

    }

    /// <summary>
    /// DefaultController must be a TutorialPopUpUIController, because the `as` cast otherwise gives
    /// null and the call throws.
    /// </summary>
    public void NextPage()
    {
        (DefaultController as TutorialPopUpUIController).NextPage();
    }

    public void PrevPage()
    {
        (DefaultController as TutorialPopUpUIController).PrevPage();
    }

    //--
    public override void ReceivedEvent(string key, object data, params object[] args) {
        switch(key) {
            #region Promise: Should no Change the code block
            case "ButtonClick":
                // Only a DRANETECLayoutBase named "BackBtn" closes the popup. Every other payload
                // is ignored.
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
