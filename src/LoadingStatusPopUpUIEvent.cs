/*
 * Forwards the loading pop-up's SystemInfo and Manual events to the ViewManager under the same key
 * names, with a null payload; any other key is ignored. No button sound is played here, unlike in
 * the other pop-up event classes.
 */
using UnityEngine;

// 基本UIEvent Class *Link: DRANETECEventReceiver
//-----------------------------------------------------------------
public class LoadingStatusPopUpUIEvent : DRANETECEventReceiver
{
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
            case "SystemInfo":
                SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("SystemInfo", null));
                break;
            case "Manual":
                SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("Manual", null));
                break;
        }
    }
}
