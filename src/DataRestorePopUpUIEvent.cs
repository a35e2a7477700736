/*
 * Maps the restore pop-up's buttons to actions. BackBtn pushes "OnBack", OKBtn asks the controller
 * to store the data, and CompleteBtn pushes "OnCompleted" once the result has been seen.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data restore pop up user interface event.
/// </summary>
public class DataRestorePopUpUIEvent : DRANETECEventReceiver
{
    /// <summary>
    /// Created in Awake and never filled by this class, so both pushed events carry an empty
    /// dictionary.
    /// </summary>
    private Dictionary<string, object> paramData;

    // Initialization Method
    private void Awake()
    {
        // Initialize paramData
        paramData = new Dictionary<string, object>();
    }
    // For [閉じる] Button
    public void BackButton()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnBack", paramData));
    }

    /// <summary>
    /// DefaultController must be a DataRestorePopUpUIController. No sound plays here; the result or
    /// error arrives later through StoreData's callback.
    /// </summary>
    public void Confirmed()
    {
        (DefaultController as DataRestorePopUpUIController).StoreData();
    }

    public void Completed()
    {
        // The event is pushed before the confirm sound plays.
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnCompleted", paramData));
        // Play button decide
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }
    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        switch(key)
        {
            case "ButtonClick":
                DRANETECLayoutBase clicked_gb = data as DRANETECLayoutBase;
                if(clicked_gb != null)
                {
                    switch(clicked_gb.name)
                    {
                        case "BackBtn":
                            BackButton();
                            break;
                        case "OKBtn":
                            Confirmed();
                            break;
                        case "CompleteBtn":
                            Completed();
                            break;
                    }
                }
                break;
        }
    }
}
