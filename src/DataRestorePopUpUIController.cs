/*
 * Drives a two-screen pop-up: a confirm screen, then a result screen showing the code and password
 * returned by UserStatusManager.StoreData. The outcome of that asynchronous store decides the next
 * step. Success switches to the result screen, and failure shows a localized error pop-up.
 */
using UnityEngine;
using System.Reflection;
using System;

/// <summary>
/// Data restore pop up user interface controller.
/// </summary>
public class DataRestorePopUpUIController : DRANETECController
{
    public enum UIStateEnum
    {
        CONFIRM_STATE,
        RESULT_STATE
    }
	
    // Serializable fields
    [SerializeField]
    private UILabel codeText;

    [SerializeField]
    private UILabel passwordText;

    public string CodeText;

    public string PasswordText;
	
    [SerializeField]
    private DRANETECSelector currentSelector;

    public UIStateEnum ActiveState;
    // Use this for update outside
    public override void UpdateUI()
    {
        switch(ActiveState)
        {
            case UIStateEnum.CONFIRM_STATE:
                currentSelector.SetActive("ConfirmScreen");
                break;
            // Only the result screen copies CodeText and PasswordText into the labels, so set them
            // before switching to this state.
            case UIStateEnum.RESULT_STATE:
                currentSelector.SetActive("ResultScreen");

                codeText.text = CodeText;
                passwordText.text = PasswordText;
                break;
        }
    }

    public void StoreData()
    {
        // The callback gets the code, the password and an error flag. Nothing on screen changes
        // until it runs.
        SingletonNode<UserStatusManager>.Instance.StoreData(((string code, string pass, bool is_error)=>{

            if(is_error == false)// Success
            {
                ActiveState = UIStateEnum.RESULT_STATE;
                CodeText = code;
                PasswordText = pass;
                UpdateUI();
            }else{
                SingletonNode<ViewManager>.Instance.ShowErrorPopUp(
                    SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_STORE_TITLE_TEXT), 
                    SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_STORE_SERVER_FAILURE_TEXT));
            }
        }));
    }

    /// <summary>
    /// Backs the button event.
    /// </summary>
    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name), HelperTools.LogLevel.PRODUCTION);
        // Back is forwarded at once, without an IsNotUpdatedYet check.
        DataRestorePopUpUIEvent ui_event = GetComponent<DataRestorePopUpUIEvent>();
        ui_event.BackButton();
    }
}
