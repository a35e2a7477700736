/*
 * Handles input for the character collection screen. A card tap either reveals a newly obtained
 * character, saving it as opened, or requests its detail view. Swipes and page calls are passed to
 * CharacterCollectionScreenUIController, which also plays the page sound. ReceivedEvent empties
 * the shared paramData before each raw event.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character collection screen user interface event.
/// </summary>
public class CharacterCollectionScreenUIEvent : DRANETECEventReceiver
{
    private Dictionary<string, object> paramData;

    // Initialization Method
    private void Awake()
    {
        // Initialize paramData
        paramData = new Dictionary<string, object>();
    }

    public void GoToMyPage()
    {
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController,new UIHelpers.UIEventData("GoToMyPage"));
    }

    public void NextPage()
    {
        (DefaultController as CharacterCollectionScreenUIController).ShowNextPage();
    }

    public void PrevPage()
    {
        (DefaultController as CharacterCollectionScreenUIController).ShowPreviousPage();
    }

    /// <summary>
    /// A locked card does nothing, not even a sound. A NEW card is only switched to OPENED and
    /// saved through UserStatusManager on this tap. The detail view opens on a later tap, once the
    /// card is OPENED.
    /// </summary>
    public void ItemSelected(CharacterCollectionScreenUIListItem selected_item)
    {
        if(selected_item.BookStatus == CharacterCollectionScreenUIListItem.BookStatusEnum.LOCKED)
        {
            return;
        }

        if(selected_item.BookStatus == CharacterCollectionScreenUIListItem.BookStatusEnum.NEW)
        {
            selected_item.UISelector.SetActive("OPENED");
            selected_item.BookStatus = CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED;
            
            SingletonNode<UserStatusManager>.Instance.UpdateCharacterCollection(selected_item.CharID, (int)CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED);
        }
        else
        {
            // The character id is the only payload key, read as "character_id" by whoever receives
            // "ShowCharacterDetail".
            paramData["character_id"] = selected_item.CharID;
            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController,new UIHelpers.UIEventData("ShowCharacterDetail", paramData));
        }
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }


    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        // Cleared first so a payload never carries keys left over from an earlier event.
        paramData.Clear();
        switch(key)
        {
            case "Swipe":
                (DefaultController as CharacterCollectionScreenUIController).Swipe((Dictionary<string,object>)data);
                break;
            case "ButtonClick":
                DRANETECLayoutBase clicked_gb = data as DRANETECLayoutBase;

                if(clicked_gb != null)
                {
                    switch(clicked_gb.name)
                    {
                        case "ToMyPageButton":
                            GoToMyPage();
                            break;
                    }
                }
                break;
        }     
    }
}
