/*
 * Turns the inquiry pop-up's button clicks into sounds and ViewManager events. ReceivedEvent picks
 * a handler by the clicked object's name. Each handler plays a button sound before pushing an
 * event for DefaultController. InquiryPopUpUIController.BackButtonEvent also calls BackButton
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;

// 基本UIEvent Class *Link: DRANETECEventReceiver
//-----------------------------------------------------------------
public class InquiryPopUpUIEvent : DRANETECEventReceiver
{
    /// <summary>
    /// Created empty in Awake and sent with both events, so receivers get an empty dictionary
    /// rather than null.
    /// </summary>
    private Dictionary<string, object> paramData;

    private void Awake()
    {
        paramData = new Dictionary<string, object>();
    }

    public void BackButton()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        // The event key is a plain string, so a misspelling here is not caught at compile time.
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnBack", paramData));
    }

    public void Inquiry()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnInquiry", paramData));
    }
    /// <summary>
    /// [ｵｰﾊﾞｰﾗｲﾄﾞ] 受信したイベントを実行
    /// </summary>
    /// <param name="key">イベントKey</param>
    /// <param name="data">ｲﾍﾞﾝﾄを発生したCGUILayoutBase</param>
    /// <param name="args">パラメータ</param>
    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        switch (key)
        {
            case "ButtonClick":
                // Only clicks from a DRANETECLayoutBase are handled; any other sender is ignored
                // without error.
                var btn = (data as DRANETECLayoutBase);
                if (btn != null)
                {
                    // Names not listed fall through the switch, so unknown buttons do nothing.
                    switch (btn.name)
                    {
                        case "BackBtn":
                            BackButton();
                            break;
                        case "OKBtn":
                            Inquiry();
                            break;
                    }
                }
                break;
        }
    }
}
