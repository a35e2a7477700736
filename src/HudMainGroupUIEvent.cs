/*
 * Main HUD button handlers. The menu click pushes OnClick to the given controller. The others open
 * Play Games achievements or leaderboards, start sign-in, or post a localized message through
 * SNSTools.PostTwitter. Both sign-in result handlers refresh the default controller's service
 * buttons.
 */
using System;
using UnityEngine;

public class HudMainGroupUIEvent : DRANETECEventReceiver
{
    #region UIEvent

    public void MenuButtonClick(DRANETECController ui_controller)
    {
        // Unlike the other event classes, the sound plays before the event is pushed.
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
        SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnClick"));
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
    }

	public void ShowGooglePlusTrophy()
	{
		PlayGameServices.showAchievements();
	}
	
	public void ShowGooglePlusLeaderBoard()
	{
		PlayGameServices.showLeaderboards();
	}
	
	/// <summary>
	/// Subscribes both handlers before calling authenticate. Whichever handler runs removes both,
	/// so a later login attempt starts with neither subscribed.
	/// </summary>
	public void LoginGooglePlus()
	{
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
        PlayGameServices.authenticate();
	}
	
	/// <summary>
	/// The cast expects DefaultController to be a HudMainGroupUIController. Any other type gives
	/// null at the refresh call.
	/// </summary>
	void authenticationSucceededEvent(string param)
	{
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		(DefaultController as HudMainGroupUIController).UpdatePlayServiceButton();
	}
	
	/// <summary>
	/// A failed sign-in is only logged. Refreshing the buttons leaves the login button shown.
	/// </summary>
	void authenticationFailedEvent(string error)
	{
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Error:{3}", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, error));
        (DefaultController as HudMainGroupUIController).UpdatePlayServiceButton();
	}
	
	public void TweetMessage()
	{
        // The localized text is passed through string.Format with no arguments and posted as is.
        var twitter_text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.SNS_TWITTER_TITLE_MESSAGE));
		SNSTools.PostTwitter(twitter_text);
	}
    #endregion
	
	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch(key)
		{
			case "ButtonClick":
				// This path pushes OnClick without a sound and without a log line, unlike
				// MenuButtonClick.
				SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnClick"));
				break;
		}
	}
}
