/*
 * Turns clicks in the menu pop-up into button sounds and ViewManager events for DefaultController.
 * Each handler plays a cancel or decide sound, pushes an event with a null payload and writes a
 * debug log line with the time, class and method name. ReceivedEvent sends the background collider
 * down the same close path as CloseButtonClick. It routes four named buttons to their handlers.
 * WriteReviewClick pushes no event and opens an external web page instead.
 */
using UnityEngine;
using System.Reflection;
using System;

// 基本UIEvent Class *Link: DRANETECEventReceiver
//-----------------------------------------------------------------
public class MenuPopUpUIEvent : DRANETECEventReceiver
{
	/// <summary>
	/// Also called by MenuPopUpUIController.BackButtonEvent, which then closes the pop-up itself.
	/// </summary>
	public void CloseButtonClick()
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClose", null));
		// MethodBase.GetCurrentMethod returns the enclosing method, so each log line names its own
		// handler.
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
			System.DateTime.UtcNow,
			GetType().Name,
			MethodBase.GetCurrentMethod().Name
			),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);
	}

	public void AnnounceButtonClick()
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnAnnounceClicked", null));
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
			System.DateTime.UtcNow,
			GetType().Name,
			MethodBase.GetCurrentMethod().Name
			),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);
	}

	public void DataRestoreButtonClick()
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnDataRestoreClicked", null));
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
			System.DateTime.UtcNow,
			GetType().Name,
			MethodBase.GetCurrentMethod().Name
			),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);
	}

	public void InquiryButtonClick()
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnInquiryClicked", null));
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
			System.DateTime.UtcNow,
			GetType().Name,
			MethodBase.GetCurrentMethod().Name
			),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);
	}

	public void GameCenterButtonClick()
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnGameCenterClicked", null));
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",
			System.DateTime.UtcNow,
			GetType().Name,
			MethodBase.GetCurrentMethod().Name
			),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);
	}

	public void WriteReviewClick()
	{     
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
		// 外部WEBサイトへ移動
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.villagegame");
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
			// A click on the background acts like CloseButtonClick, with the same sound and
			// OnClose event, but writes no log line.
			case "BackColliderClicked":
				SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL,0 ,false,1 ,1 ,SoundClipData.ClipType.SE);
                SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClose", null));
				break;
            // Only senders of type DRANETECLayoutBase are routed; the as-cast yields null for any
            // other sender, which is dropped.
            case "ButtonClick":
                var btn = (data as DRANETECLayoutBase);
                if (btn != null)
                {
                    // Button names must match these strings exactly; an unmatched name is ignored.
                    switch (btn.name)
                    {
                        case "AnnounceBtn":
                            AnnounceButtonClick();
                            break;
                        case "DataRestoreBtn":
							DataRestoreButtonClick();
                            break;
	                    case "InquiryBtn":
							InquiryButtonClick();
		                    break;
						case "WriteReviewBtn":
							WriteReviewClick();
		                    break;
                    }
                }
                break;
        }
    }
}
