/*
 * Controls the first-launch screen, which has four states. UpdateUI shows the selector child that
 * matches ActiveState. On the initial, confirm and user-agreement screens, the back button asks
 * whether to quit. On the caution screen it returns through the sibling event component's Back.
 */
using System;
using UnityEngine;

public class InitialScreenUIController : DRANETECController 
{
	public enum UIStateEnum
    {
        INITIAL_STATE = 0,
        CONFIRM_STATE,
		USERAGREEMENT_STATE,
        CAUTION_STATE,
    }

    [SerializeField]
	UILabel titleLabel;
	
	[SerializeField]
	UILabel detailLabel;
	
	public string TitleText;
	
	public string DetailText;

    [SerializeField]
    DRANETECSelector currentSelector;

    /// <summary>
    /// Must be set before UpdateUI or BackButtonEvent is called; both only read it.
    /// </summary>
    public UIStateEnum ActiveState;
	
	public InitialScreenUIController()
	{
	}
	
	
    #region UIEvent
	#endregion
	
    /// <summary>
    /// Each of the four states maps to one selector child name, which must match a child configured
    /// on currentSelector.
    /// </summary>
    public override void UpdateUI()
    {
        switch (ActiveState)
        {
			case UIStateEnum.INITIAL_STATE:
                currentSelector.SetActive("InitialScreen");
				break;
			case UIStateEnum.CONFIRM_STATE:	
                currentSelector.SetActive("ConfirmScreen");
				break;
			case UIStateEnum.USERAGREEMENT_STATE:	
                currentSelector.SetActive("UserAgreementsScreen");
				break;
            case UIStateEnum.CAUTION_STATE:
                currentSelector.SetActive("CautionScreen");
                break;
        }
    }

    /// <summary>
    /// Shows a YES/CANCEL confirm popup. Only YES calls Application.Quit; cancelling leaves the
    /// current screen as it is.
    /// </summary>
    void quitApp() {
        SingletonNode<ViewManager>.Instance.ShowConfirmPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.QUIT_APP_TITLE_TEXT),
                                                             SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.QUIT_APP_DESCRIPTION_TEXT),
                                                             ViewManager.ConfirmButtonTypeEnum.YES_CANCEL,
                                                             (val)=>
                                                             {
                                                                 if (val == (int)ViewManager.ConfirmButtonIndexEnum.YES)
                                                                 {
                                                                     Application.Quit();
                                                                 }
                                                             });
    }

    #region UI Event

    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        // Fetched before the switch, but only the caution branch uses it. That branch needs an
        // InitialScreenUIEvent on the same GameObject.
        var ui_event = this.GetComponent<InitialScreenUIEvent>();
        switch (ActiveState)
        {
            case UIStateEnum.INITIAL_STATE:
                quitApp();
                break;
            case UIStateEnum.CONFIRM_STATE:
                quitApp();
                break;
            case UIStateEnum.USERAGREEMENT_STATE:
                quitApp();
                break;
            case UIStateEnum.CAUTION_STATE:
                // Back plays the decide sound and pushes OnBack, so the controller that receives
                // it decides where the caution screen leads.
                ui_event.Back();
                break;
        }
    }

    #endregion
}
