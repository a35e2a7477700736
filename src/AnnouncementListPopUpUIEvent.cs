/*
 * Turns clicks on the announcement list pop-up into sounds and view events. List-item, close and
 * back clicks play a sound and push a named UIEventData to ViewManager for the controller. The
 * page buttons call the AnnouncementListPopUpUIController directly instead. ReceivedEvent is the
 * single entry for raw input: it routes "ButtonClick" by the clicked object's name and treats a
 * click on the back collider as a close.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Announcement list pop up user interface event.
/// </summary>
public class AnnouncementListPopUpUIEvent : DRANETECEventReceiver
{
    /// <summary>
    /// One dictionary is created in Awake and reused by every ListItemClick, so each push hands
    /// over the same instance with its two keys overwritten.
    /// </summary>
    private Dictionary<string, object> paramData;

    // Initialization Method
    private void Awake()
    {
        // Initialize paramData
        paramData = new Dictionary<string, object>();
	}

    //UIEvent
    public void ListItemClick(DRANETECController ui_controller, int item_index, AnnouncementListPopUpListItem list_item)
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);

        // The index and the item object both travel in the payload under "ItemIndex" and
        // "ListItem", and receivers read them by these exact keys.
        paramData["ItemIndex"] = item_index;
        paramData["ListItem"] = list_item;

        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("ListItemClick", paramData));

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name), HelperTools.LogLevel.PRODUCTION);
    }

    // For [閉じる] Button
    public void CloseButtonClick(DRANETECController ui_controller)
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnClose"));
    }

    public void BackButton(DRANETECController ui_controller)
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnBack"));
    }


    /// <summary>
    /// DefaultController must be an AnnouncementListPopUpUIController; otherwise the as-cast yields
    /// null and the call throws.
    /// </summary>
    public void PrevPage()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
        (DefaultController as AnnouncementListPopUpUIController).ShowPreviousPage();
    }

    public void NextPage()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
        (DefaultController as AnnouncementListPopUpUIController).ShowNextPage();
    }


    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        switch(key)
        {
            // A click on the area behind the pop-up closes it exactly like CloseButtonClick: the
            // cancel sound plays, then "OnClose" is pushed.
            case "BackColliderClicked":
                SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
                SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClose"));
                break;
            case "ButtonClick":
                DRANETECLayoutBase clicked_gb = data as DRANETECLayoutBase;
                if(clicked_gb != null)
                {
                    // Object names not listed here are ignored, as are keys other than the two
                    // handled above.
                    switch(clicked_gb.name)
                    {
                        case "DetailButton":
                            // For "DetailButton", args[0] must be the clicked list item. Its
                            // ListIndex becomes the item index, and the same object is passed on
                            // as the list item.
                            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]DetailButtonClick ListIDX:{3}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, (args[0] as DRANETECListItem).ListIndex), HelperTools.LogLevel.PRODUCTION);
                            ListItemClick(DefaultController, (args[0] as DRANETECListItem).ListIndex, (args[0] as AnnouncementListPopUpListItem));
                            break;
                        case "BackButton":
                            BackButton(DefaultController);
                            break;
                        case "PrevPageButton":
                            PrevPage();
                            break;
                        case "NextPageButton":
                            NextPage();
                            break;
                    }
                }
                break;

        }        
    }
}
