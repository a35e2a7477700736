/*
 * Turns my-page clicks into sounds, screen-controller actions and ViewManager events.
 * ReceivedEvent handles two keys. CharClicked finds the clicked character's slot through
 * MyPageScreenUIController.GetCharData and asks for its detail view. ButtonClick routes four
 * buttons by object name. Two handlers defer their event: GoButtonClick waits for the hero's walk
 * through the gate, and the announce handler waits for the treasure box to open. The code casts
 * DefaultController to MyPageScreenUIController with as, so the cast gives null for any other
 * controller type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

// 基本UIEvent Class *Link: DRANETECEventReceiver
//-----------------------------------------------------------------
public class MyPageScreenUIEvent : DRANETECEventReceiver
{
    /// <summary>
    /// One dictionary is reused for every event; ReceivedEvent clears it on entry, so its contents
    /// reflect only the latest event.
    /// </summary>
    private Dictionary<string, object> paramData = null;

    private void Awake()
    {
        paramData = new Dictionary<string, object>();
    }

    public void GoButtonClick()
    {
        // The music is stopped before the walk, and OnGoClicked is pushed only when HideButton
        // calls back after the hero reaches the gate.
        SingletonNode<SoundManager>.Instance.StopUIClip("MyPage_BGM",2f );
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        ((DefaultController as MyPageScreenUIController)).HideButton( () =>
        {
            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnGoClicked", null));
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
               System.DateTime.UtcNow,
               GetType().Name,
               MethodBase.GetCurrentMethod().Name
               ), (int)HelperTools.DebuggingTypeEnum.GnomeEngine);
        });
    }

    public void ToTitleButtonClick()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnToTitleClicked", null));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
           System.DateTime.UtcNow,
           GetType().Name,
           MethodBase.GetCurrentMethod().Name
           ), (int)HelperTools.DebuggingTypeEnum.GnomeEngine);
    }

    public void ToOthersButtonClick()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnToOthersClicked", null));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
           System.DateTime.UtcNow,
           GetType().Name,
           MethodBase.GetCurrentMethod().Name
           ), (int)HelperTools.DebuggingTypeEnum.GnomeEngine);
    }

	public void GoToShopClick()
	{
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("ShowShop", null));
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
           System.DateTime.UtcNow,
           GetType().Name,
           MethodBase.GetCurrentMethod().Name
           ), (int)HelperTools.DebuggingTypeEnum.GnomeEngine);
    }

    public void ToAnnounceButtonClick()
    {
        // Run as a coroutine so the box can open before the event is pushed.
        StartCoroutine(openTreasureBox());
    }

    IEnumerator openTreasureBox()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        ((DefaultController as MyPageScreenUIController)).OpenTreasureBox();
        // The half-second wait uses TimeManagerScript's own wait rather than WaitForSeconds.
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(0.5f));
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnToAnnounceClicked", null));
    }

    public void ToCollectionButtonClick()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnToCollectionClicked", null));
    }

    /// <summary>
    /// [ｵｰﾊﾞｰﾗｲﾄﾞ] 受信したイベントを実行
    /// </summary>
    /// <param name="key">イベントKey</param>
    /// <param name="data">ｲﾍﾞﾝﾄを発生したCGUILayoutBase</param>
    /// <param name="args">パラメータ</param>
    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        // Cleared for every key, including keys that push no event.
        paramData.Clear();
        switch (key)
        {
            case "CharClicked":
                // The payload must be a GameObject whose CGAnimCharacterSwitcher belongs to one of
                // the screen's slots; otherwise nothing happens.
                if (data != null && data is GameObject)
                {
                    HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}] Name:{3} is clicked!",
                        System.DateTime.UtcNow,
                        GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        (data as GameObject).name
                        ), (int)HelperTools.DebuggingTypeEnum.GnomeEngine);
                    var acs  = (data as GameObject).GetComponent<CGAnimCharacterSwitcher>();
                    if( acs != null )
                    {
                        var cData = (DefaultController as MyPageScreenUIController).GetCharData(acs);
                        if (cData != null)
                        {
                            // The enum value is stored as an int under character_id, so a slot
                            // whose NameID has value 5 sends 5.
                            paramData["character_id"] = (int)cData.NameID;

                            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("ShowCharacterDetail", paramData));
                            // After the detail view is requested, the character's collection entry
                            // is updated with the NEW status.
                            SingletonNode<UserStatusManager>.Instance.UpdateCharacterCollection((int)cData.NameID, (int)CharacterCollectionScreenUIListItem.BookStatusEnum.NEW);
                        }
                    }
                }
                break;
            case "ButtonClick":
                var btn = (data as DRANETECLayoutBase);
                if (btn != null)
                {
                    // Button names must match these strings exactly; unmatched names do nothing.
                    switch (btn.name)
                    {
                        case "ToStageButton":
                            GoButtonClick();
                            break;
                        case "ToTitleButton":
                            ToTitleButtonClick();
                            break;
                        case "ToCollectionButton":
                            ToCollectionButtonClick();
                            break;
                        case "ToOtherButton":
							ToOthersButtonClick();
                            break;
                    }
                }
                break;
        }
    }
}
