/*
 * Shows a two-button confirmation with title and detail text, and picks the second button's label
 * from ConfirmType. UpdateUI fills the labels, refreshes anchors and clears IsNotUpdatedYet, which
 * BackButtonEvent checks before it closes through the event component.
 */
using UnityEngine;
using System.Reflection;

public class SharedTwoButtonsPopUpUIController : DRANETECController 
{
	/// <summary>
	/// Passed to CallBack as an int: NO_OR_CANCEL is 0 and OK_OR_YES is 1.
	/// </summary>
	public enum ButtonTypeEnum
	{
		NO_OR_CANCEL,
		OK_OR_YES,
	}
	public System.Action<int> CallBack;
	public string TitleText;
	public string DetailText;
	public ViewManager.ConfirmButtonTypeEnum ConfirmType;
	
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel detailLabel;
	[SerializeField]
	private UILabel noBtnLabel;
	
	public override void UpdateUI()
	{
		titleLabel.text = TitleText;
		detailLabel.text = DetailText;
		// YesNo gives the localized No text; any other ConfirmType gives Cancel.
		if(ConfirmType == ViewManager.ConfirmButtonTypeEnum.YesNo)
		{
			noBtnLabel.text = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.BUTTON_NO);	
		}
		else
		{
			noBtnLabel.text = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.BUTTON_CANCEL);		
		}
		UpdateAnchors();
		IsNotUpdatedYet = false;
	}
	
	public void BackButtonEvent()
	{
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]Back Button Triggered!", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);
		
		if(IsNotUpdatedYet)
		{
			HelperTools.DebugLog(
				string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!", 
					System.DateTime.UtcNow, 
					GetType().Name, 
					MethodBase.GetCurrentMethod().Name), 
				(int)HelperTools.DebugLogLevel.LEVEL_1);
			return;
		}
		
		var comp = GetComponent<SharedTwoButtonsPopUpUIEvent>();
		// A back press counts as No or Cancel and calls CallBack with 0.
		comp.CloseButtonClick(this);
	}
}
