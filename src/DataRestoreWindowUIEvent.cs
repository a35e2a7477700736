/*
 * Turns button clicks in the restore popup into named events. Each event is pushed to the default
 * controller through the view manager, paired with a cancel or decide sound. ReceivedEvent maps
 * the clicked layout's GameObject name to a handler and ignores any name it does not list. Every
 * pushed event carries the same paramData dictionary. That dictionary is created in Awake and
 * cleared at the start of each received event.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataRestoreWindowUIEvent : DRANETECEventReceiver
{
    Dictionary<string, object> paramData;

    #region MonoBehavior

	void Awake()
	{
		// Created in Awake so the dictionary exists before any click can be handled.
		paramData = new Dictionary<string, object>();
	}

	#endregion

    #region UIEvent

    public void BackButton()
    {
        // Back plays its sound before pushing, while Confirmed and ApplyData push first.
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);

        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnBack",paramData));
    }

	public void Confirmed()
	{
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnConfirmed",paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }
	
	public void ApplyData()
	{
        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnApplyData",paramData));
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
    }

    #endregion

    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        // Clearing affects every event already pushed with this dictionary, because they all hold
        // the same instance. A direct call such as the controller's BackButton does not clear it.
        paramData.Clear();

        switch (key)
        {
            case "ButtonClick":
                // Data that is not a DRANETECLayoutBase gives null, and the click is ignored.
                var layout = data as DRANETECLayoutBase;
                if (layout != null)
                {
                    switch (layout.name)
                    {
                        case "ConfirmButton":
                            this.Confirmed();
                            break;
                        case "BackButton":
                            this.BackButton();
                            break;
                        case "ApplyDataButton":
                            this.ApplyData();
                            break;
                    }
                }
                break;
        }
    }
}
