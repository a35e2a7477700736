/*
 * Shows a paged tutorial popup. TutorialIndex chooses both the background selector entry, by its
 * enum name, and the sprite list, by its integer value. curPage moves within that list. Every page
 * change sets the background sprite again and refreshes the enabled state of the prev and next
 * buttons. Closing is handed to TutorialPopUpUIEvent on the same GameObject.
 */
using UnityEngine;
using System.Collections; // For Coroutine
using System;
using System.Collections.Generic; // For Dictionary

public class TutorialPopUpUIController : DRANETECController 
{
    [Serializable]
    public class TutorialData
    {
        public List<Sprite> SpriteList;
    }

    /// <summary>
    /// These values are also used as indices into tutorialList, so entries 0, 1 and 2 must hold the
    /// GAMEPLAY, BOSS and TUTORIAL pages in that order.
    /// </summary>
    public enum TutorialIndexEnum
    {
        GAMEPLAY = 0,
        BOSS = 1,
        TUTORIAL = 2
    }

    // Local
    [SerializeField]
    private List<List<int>> tutorialGroup; //Deprecated
    
    [SerializeField]
    private UI2DSprite targetBackground;

    /// <summary>
    /// UpdateUI sets it back to 0, so each opening of a tutorial starts on its first page.
    /// </summary>
    private int curPage;

    [SerializeField]
    private UIButton prevButton;

    [SerializeField]
    private UIButton nextButton;

    [SerializeField]
    private List<TutorialData> tutorialList;
    
    [SerializeField]
    private DRANETECSelector bgSelector;

    //--
    public TutorialIndexEnum TutorialIndex = TutorialIndexEnum.GAMEPLAY;

    //--
    public override void UpdateUI()
    {
        // The selector entry is looked up by the enum name as text, for example "BOSS".
        bgSelector.SetActive(TutorialIndex.ToString());

        //Tutorial Eventually has Image so we just put the first image from the list to it
        curPage = 0;
        // The selected SpriteList must hold at least one sprite, or indexing page 0 throws.
        targetBackground.sprite2D = tutorialList[(int)TutorialIndex].SpriteList[0];

        updateButton();

        //--
        IsNotUpdatedYet = false;
    }

    public void NextPage()
    {
        // The page stops at the last index. With 3 sprites and curPage at 2, the page stays at 2
        // and the sprite is simply set again.
        if(curPage+1 <= tutorialList[(int)TutorialIndex].SpriteList.Count-1)
            curPage++;
        
        targetBackground.sprite2D = tutorialList[(int)TutorialIndex].SpriteList[curPage];
        updateButton();
    }

    private void updateButton()
    {
        // Next is disabled on the last page and Prev is disabled on page 0. With a single sprite
        // both buttons are disabled.
        if(curPage == tutorialList[(int)TutorialIndex].SpriteList.Count-1)
        {
            nextButton.isEnabled=false;
        }
        else
        {
            nextButton.isEnabled=true;
        }

        if(curPage==0)
        {
            prevButton.isEnabled=false;
        }
        else
        {
            prevButton.isEnabled=true;
        }
    }
    public void PrevPage()
    {
        // The page stops at 0, so calling this on the first page leaves curPage at 0.
        if(curPage-1 >= 0)
            curPage--;

        targetBackground.sprite2D = tutorialList[(int)TutorialIndex].SpriteList[curPage];
        updateButton();

    }

    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!",
                                  DateTime.UtcNow,
                                  GetType().Name,
                                  System.Reflection.MethodBase.GetCurrentMethod().Name),
                             (int)HelperTools.LogLevel.Info);

        if(IsNotUpdatedYet)
        {
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!",
                                      DateTime.UtcNow,
                                      GetType().Name,
                                      System.Reflection.MethodBase.GetCurrentMethod().Name),
                                 (int)HelperTools.LogLevel.Info);
            return;
        }

        // This assumes a TutorialPopUpUIEvent on the same GameObject. If GetComponent returns
        // null, the next line throws.
        TutorialPopUpUIEvent popupevent=GetComponent<TutorialPopUpUIEvent>();
        popupevent.CloseButtonClick();
    }

}
