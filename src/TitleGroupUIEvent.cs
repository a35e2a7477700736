/*
 * Receives title-screen button clicks and turns each one into a named UI event that is pushed
 * through ViewManager, followed by a sound effect. The three click handlers push their event to
 * whichever controller the button passes in. ReceivedEvent pushes its event to DefaultController
 * instead. On the generic "ButtonClick" key it stops the title music before it pushes
 * "OnStartClicked".
 */
using UnityEngine;
using System.Collections.Generic; // For Dictionary

public class TitleGroupUIEvent : DRANETECEventReceiver {
    //Event Receiver Ex.

    public void StartButtonClick(DRANETECController ui_controller) {
        // The event is queued before the log and the sound. The string "OnStartClicked" must match
        // the name that the receiving side checks for.
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnStartClicked", null));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow,
                                                                GetType().Name,
                                                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                                                (int)HelperTools.LogLevel.Debug);

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_START);
    }
    
    /// <summary>
    /// This handler has the same shape as StartButtonClick, but it sends "OnGarvevikLinkClicked"
    /// and plays the decide sound instead of the start sound.
    /// </summary>
    public void GarvevikLinkButtonClick(DRANETECController ui_controller) {
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnGarvevikLinkClicked", null));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow,
                                                                GetType().Name,
                                                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                                                (int)HelperTools.LogLevel.Debug);

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    /// <summary>
    /// This handler pushes "OnCyLinkClicked" with no payload and plays the decide sound.
    /// </summary>
    public void CyLinkButtonClick(DRANETECController ui_controller) {
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnCyLinkClicked", null));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow,
                                                                GetType().Name,
                                                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                                                (int)HelperTools.LogLevel.Debug);

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);    }

    /// <summary>
    /// Every key other than "ButtonClick" is ignored, and data and args are not read.
    /// </summary>
    public override void ReceivedEvent(string key, object data, params object[] args) {
        switch(key) {
            case "ButtonClick":
                // "TITLE_BGM" is the key under which TitleGroupUIController started the music, so
                // the music is stopped before the start event leaves the title screen.
                SingletonNode<SoundManager>.Instance.StopUIClip("TITLE_BGM");
                SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnStartClicked", null));
                SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_START);
                break;
            default:
                break;
        }
    }//End of ReceivedEvent().
}
