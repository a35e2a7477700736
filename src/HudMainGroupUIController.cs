/*
 * Fills the main HUD's user ID and version labels. It also switches between the Play Games sign-in
 * button and the signed-in buttons. UpdateUI formats localized templates and turns the ID label
 * off in offline mode. On its first call it subscribes UpdatePlayServiceButton to the sign-out
 * event, so the buttons revert when the user signs out.
 */
using System;
using UnityEngine;

public class HudMainGroupUIController : DRANETECController 
{
	
	[SerializeField]
	UILabel userIDLabel;
	
	[SerializeField]
	UILabel versionLabel;
	
	[SerializeField]
	UI2DSprite googlePlusLoginBtn;
	
	[SerializeField]
	UIWidget googlePlusButtons;
	
	bool handlerRegistered; 

    public HudMainGroupUIController() 
	{
	}

    #region UIEvent

    #endregion

    public override void UpdateUI()
    {
        string user_id_label_text = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.HUD_MAIN_GROUP_USER_ID_TEXT);
        string version_label_text = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.HUD_MAIN_GROUP_VERSION_TEXT);

        if (SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode)
        {
            // In offline mode the label is disabled and its text is left unchanged.
            userIDLabel.enabled = false;
        }
        else
        {
            // The localized template gets the user ID as its first format argument.
            userIDLabel.text = string.Format(user_id_label_text, SingletonNode<UserStatusManager>.Instance.GetUserID());
        }
        // Dots in the version become commas before formatting, so "1.2.3" is shown as "1,2,3".
        versionLabel.text = string.Format(version_label_text, BundleVersion.version.Replace(".", ","));
        
		UpdatePlayServiceButton();
		
		// The sign-out handler is subscribed once per instance and removed when it is destroyed.
		if(!handlerRegistered){
			handlerRegistered = true;
			GPGManager.userSignedOutEvent += UpdatePlayServiceButton;
			OnDestroyCB += ()=>{
				GPGManager.userSignedOutEvent -= UpdatePlayServiceButton;
			};
		}
    }
	
	public void UpdatePlayServiceButton()
	{
		// Signed in shows the achievement and leaderboard buttons and hides the login button;
		// signed out does the opposite.
		if(PlayGameServices.isSignedIn()){
			googlePlusButtons.gameObject.SetActive(true);
			googlePlusLoginBtn.gameObject.SetActive(false);
		}else{
			googlePlusButtons.gameObject.SetActive(false);
			googlePlusLoginBtn.gameObject.SetActive(true);
		}
	}
}
