/*
 * Shows a title and detail text in a one-button pop-up and holds the callback that runs when it is
 * closed with OK. UpdateUI fills the labels, refreshes anchors and clears IsNotUpdatedYet.
 */
using UnityEngine;
using System.Reflection;

public class SharedTextPopUpUIController : DRANETECController 
{
	public System.Action CompleteCB;
	public string TitleText;
	public string DetailText;
	
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel detailLabel;

	public override void UpdateUI()
	{
		titleLabel.text = TitleText;
		detailLabel.text = DetailText;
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
		
		// Back is refused until UpdateUI has run. After that it goes through CloseButtonClick, so
		// the sound and CompleteCB follow.
		var comp = GetComponent<SharedTextPopUpUIEvent>();
		comp.CloseButtonClick(this);
	}
}
