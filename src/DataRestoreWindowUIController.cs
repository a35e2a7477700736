/*
 * Controls a data-restore popup that has an entry screen and a result screen, chosen by
 * ActiveState. On the entry screen, UpdateUI installs input filters that limit the code field to
 * digits and the password field to digits and capital letters. ReStoreData sends the two label
 * texts to the user status manager. On success it decodes the returned Base64 payload as UTF-8,
 * stores it as the restored raw data and switches to the result screen. On error it shows a popup
 * instead. The back button forwards to the sibling event component and then closes the popup.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

public class DataRestoreWindowUIController : DRANETECController 
{
	
	/// <summary>
	/// Allowed characters for the restore code field, looked up by isValidInteger.
	/// </summary>
	private const string _INTEGER_LIST = "0123456789";
	/// <summary>
	/// Allowed characters for the password field, looked up by isValidCapitalAlphaNumeric;
	/// lowercase letters are not in it.
	/// </summary>
	private const string _ALPHA_NUMERIC_CAPITAL_LIST = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	
	public enum UIStateEnum
    {
        ENTRY_STATE = 0,
        RESULT_STATE,
    }
	
	/// <summary>
	/// Each value is used as an index into uiParameterList, so the inspector list must hold entries
	/// in this order.
	/// </summary>
	public enum UIParameterListEnum
	{
		DataRestoreErrorTitle = 0,
        DataRestoreErrorMessage,
	}
	
    [SerializeField]
    UILabel restoreCodeLabel;
	[SerializeField]
	UILabel restorePassLabel;

    [SerializeField]
    UIInput restorePassLabelInput;

    [SerializeField]
    UIInput restoreCodeLabelInput;

    [SerializeField]
    DRANETECSelector currentSelector;
	
    [SerializeField]
    List<string> uiParameterList;
	public UIStateEnum ActiveState;

	public DataRestoreWindowUIController()
	{
	}
	
	public string GetUIParameter(UIParameterListEnum param)
	{
		// A list shorter than the enum value throws ArgumentOutOfRangeException from the List
		// indexer.
		return uiParameterList[(int)param];
	}

    bool isValidInteger(char in_char)
    {
        // IndexOf returns -1 when the character is absent, so only the ten digits pass.
        return (_INTEGER_LIST.IndexOf(in_char) == -1 ? false : true) ;
    }
    bool isValidCapitalAlphaNumeric(char in_char)
    {
        return (_ALPHA_NUMERIC_CAPITAL_LIST.IndexOf(in_char) == -1 ? false : true);
    }

    public override void UpdateUI()
    {
        switch (ActiveState)
        {
            case UIStateEnum.ENTRY_STATE:
                currentSelector.SetActive("EntryScreen");
                // The validator gets the current text, the position and the typed character. Any
                // character outside the list is turned into (char)0, which the input treats as
                // rejected, so typed letters simply do not appear. The filters are reassigned on
                // every UpdateUI in this state.
                restoreCodeLabelInput.onValidate = (string a, int b, char c) => {
                    if (isValidInteger(c))
                    {
                        return c;
                    }
                    else
                    {
                        return (char)0;
                    }
                };
                restorePassLabelInput.onValidate = (string a, int b, char c) =>
                {
                    if (isValidCapitalAlphaNumeric(c))
                    {
                        return c;
                    }
                    else
                    {
                        return (char)0;
                    }
                };
                break;
            case UIStateEnum.RESULT_STATE:
                currentSelector.SetActive("ResultScreen");
                break;
        }
    }

    public void ReStoreData()
    {
        // Reads the label texts rather than the UIInput values. The callback gets either the
        // payload or an error message, plus the error flag.
        SingletonNode<UserStatusManager>.Instance.ReStoreData(restoreCodeLabel.text, restorePassLabel.text, (save_data, is_error) => {
            if (!is_error)
            {
                // The payload arrives as Base64. An invalid string makes FromBase64String throw
                // FormatException before any state changes.
                byte[] base64_byte = Convert.FromBase64String(save_data);
                string new_data_value = System.Text.Encoding.UTF8.GetString(base64_byte);
                SingletonNode<UserStatusManager>.Instance.RestoredUserRawData = new_data_value;
                // The state is set before UpdateUI, so the selector switches to the result screen.
                this.ActiveState = UIStateEnum.RESULT_STATE;
                this.UpdateUI();
            }
            else
            {
                string result_message = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT);
                // A non-null save_data on error is taken as the server's message and replaces the
                // default localized failure text. The title stays localized.
                if (save_data != null)
                {
                    result_message = save_data;
                }
                SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT), result_message);
            }
        });
    }
    public bool CheckNonEmptyField()
    {
        // Only an exact empty string counts as missing; whitespace-only text passes.
        if (this.restoreCodeLabel.text == string.Empty || restorePassLabel.text == string.Empty)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
	
	public bool CheckPassword()
	{
        // Returns true for every input.
        return true;
    }

    #region UI Event

    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        // Expects a DataRestoreWindowUIEvent on the same GameObject. Its BackButton plays the
        // cancel sound and pushes OnBack before the popup closes.
        var ui_event = this.GetComponent<DataRestoreWindowUIEvent>();
        ui_event.BackButton();

        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
    }

    #endregion
}
