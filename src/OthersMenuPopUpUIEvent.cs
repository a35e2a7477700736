/*
 * Maps the others-menu pop-up's buttons to ViewManager events for DefaultController. Only
 * ButtonClick from a DRANETECLayoutBase is handled. The clicked object's name picks the event key,
 * and each event is sent with a null payload and no sound. Unknown keys and names are ignored.
 */
using UnityEngine;

// 基本UIEvent Class *Link: DRANETECEventReceiver
//-----------------------------------------------------------------
public class OthersMenuPopUpUIEvent : DRANETECEventReceiver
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
            case "ButtonClick":
                // The as-cast gives null for any other sender, which skips the switch.
                var btn = (data as DRANETECLayoutBase);
                if (btn != null)
                {
                    // Most keys are the button name without its Btn suffix, but UserAgreementBtn
                    // maps to the plural UserAgreements and GoToTitleBtn to GoToTitle. No single
                    // naming rule covers every key, so check this table when adding a button.
                    switch (btn.name)
                    {
                        case "OptionBtn":
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("Option", null));
                            break;
                        case "SaveDataBtn":
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("SaveData", null));
                            break;
                        case "InquiryBtn":
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("Inquiry", null));
                            break;
                        case "UserAgreementBtn":
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("UserAgreements", null));
                            break;
                        case "GoToTitleBtn":
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("GoToTitle", null));
                            break;
                        case "TutorialBtn":
                            SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("Tutorial", null));
                            break;
                    }
                }
                break;
        }
    }
}
