/*
 * Turns button presses on the initial screen into named events for the default controller, each
 * paired with a decide or cancel sound. ReceivedEvent dispatches by the clicked layout's
 * GameObject name, and some names share handlers. ResultOKButton sends OnNotAgree just like
 * NotAgreeButton, and ResultBackButton and CautionOKButton both send OnBack. The shared paramData
 * is cleared before each received event, and that same instance travels with every pushed event.
 * UserAgreementButton and Completed have no case in the dispatch, so they fire only when called
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class InitialScreenUIEvent : DRANETECEventReceiver
{
    Dictionary<string, object> paramData;
    #region MonoBehavior

	void Awake()
	{
		// Created in Awake so ReceivedEvent can clear it on the first click.
		paramData = new Dictionary<string, object>();
	}

	#endregion
	
	#region UIEvent
	public void FreshInitButton()
	{
        // Most handlers push the event first and then play the sound.
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnFreshInit", paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    public void UserAgreementButton()
    {
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnUserAgreement", paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    public void AgreeButton()
    {
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnAgree", paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    public void NotAgreeButton()
    {
        // The only handler with the cancel sound, played before the push.
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnNotAgree", paramData));
    }
	
	public void RestoreConfirmed()
	{
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnRestoreConfirmed",paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    public void Completed()
    {
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnCompleted", paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
	}

    public void Back()
    {
        // Plays the decide sound rather than the cancel sound, and plays it before the push.
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnBack", paramData));
    }
	#endregion

    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        // Clearing before dispatch means every handler reached from here pushes an empty
        // dictionary.
        paramData.Clear();

        switch (key)
        {
            case "ButtonClick":
                // Data that is not a layout is ignored, as is any name not listed below.
                var layout = data as DRANETECLayoutBase;
                if (layout != null)
                {
                    switch (layout.name)
                    {
                        case "FreshInitButton":
                            this.FreshInitButton();
                            break;
                        case "RestoreConfirmButton":
                            this.RestoreConfirmed();
                            break;
                        case "AgreeButton":
                            this.AgreeButton();
                            break;
                        case "NotAgreeButton":
                            this.NotAgreeButton();
                            break;
                        // Routes the result screen's OK to the not-agree handler, so it sends
                        // OnNotAgree with the cancel sound.
                        case "ResultOKButton":
                            this.NotAgreeButton();
                            break;
                        case "ResultBackButton":
                            this.Back();
                            break;
                        // The caution screen's OK and the result screen's back both send OnBack.
                        case "CautionOKButton":
                            this.Back();
                            break;
                    }
                }
                break;
        }
    }
}
