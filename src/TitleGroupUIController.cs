/*
 * Runs the title screen and handles its back button. UpdateUI calls GameRoot's ShowAdds, starts
 * the title music, plays every character animation and then clears IsNotUpdatedYet.
 * BackButtonEvent does nothing until that flag has been cleared. After that it opens a Yes/Cancel
 * quit dialog, and the application exits only when Yes is chosen.
 */
using UnityEngine;
using System;
using System.Collections.Generic; // For Dictionary

public class TitleGroupUIController : DRANETECController 
{

    // Local
    [SerializeField]
    private List<SpriteAnimator> charList;
    
    //---
    public override void UpdateUI()
    {
        // The music is registered under the key "TITLE_BGM", which TitleGroupUIEvent uses to stop
        // it again.
        SingletonNode<GameRoot>.Instance.ShowAdds(); 

        SingletonNode<SoundManager>.Instance.PlayUIClip("TITLE_BGM", SoundManager.UISoundClipEnum.BGM_TITLE);

        // Every SpriteAnimator in the serialized list is started, so the list must not hold null
        // entries.
        foreach (var character in charList)
        {
            character.Play();
        }    

        //--
        IsNotUpdatedYet = false;
    }

    /// <summary>
    /// The back button is ignored until UpdateUI has run once, so the quit dialog cannot open over
    /// a screen that has not been set up.
    /// </summary>
    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!",
                                  DateTime.UtcNow,
                                  GetType().Name,
                                  System.Reflection.MethodBase.GetCurrentMethod().Name),
                             (int)HelperTools.LogLevel.Debug);

        if (IsNotUpdatedYet)
        {
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!",
                                      DateTime.UtcNow,
                                      GetType().Name,
                                      System.Reflection.MethodBase.GetCurrentMethod().Name),
                                 (int)HelperTools.LogLevel.Info);
            return;
        }

        // The dialog title and body always come from the JP localization target. The callback
        // receives the index of the pressed button, and only YES quits. Cancel, or any other
        // index, just closes the dialog.
        SingletonNode<ViewManager>.Instance.ShowConfirmPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.QUIT_APP_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP),
                                                             SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.QUIT_APP_DESCRIPTION_TEXT, GameTextAsset.LocalizationTargetEnum.JP),
                                                             ViewManager.ConfirmButtonTypeEnum.YES_CANCEL,
                                                             (val) =>
                                                             {
                                                                 if (val == (int)ViewManager.ConfirmButtonIndexEnum.YES)
                                                                 {
                                                                     Application.Quit();
                                                                 }
                                                             }
                                                            );
    }
}
