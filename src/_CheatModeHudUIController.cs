/*
 * Runs a debug HUD that edits game progress directly. Two menus are toggled through a
 * DRANETECSelector, and at most one is open at a time. The area and stage labels show the
 * UserStatusManager values 1-based. SetAreaAndStageStatus reads those labels back, clamps them and
 * writes them into both UserStatusManager and GamePlayManager. It then rebuilds the character list
 * from the rewards for that point.
 */
using UnityEngine;
using System;

public class _CheatModeHudUIController : DRANETECController 
{
    // Local
    [SerializeField]
    private DRANETECSelector uiSelector;

    /// <summary>
    /// These flags track what the selector shows. Each Show method clears the other menu's flag, so
    /// opening one menu closes the other.
    /// </summary>
    private bool isGamePlayMenuVisible = false;
    private bool isGameSystemMenuVisible = false;

    [SerializeField]
    private UILabel uiCurrentArea;
    [SerializeField]
    private UILabel uiCurrentStage;

    [SerializeField]
    private UIToggle isUnlimitedMoneyToggle;

    [SerializeField]
    private UIToggle isInvisibleAllToggle;
    [SerializeField]
    private UIToggle isInvisibleLeaderToggle;


    //--
    public void UpdateUnlimitedMoneyCheck()
    {
        // This copies the toggle's current state straight into the user status flag.
        SingletonNode<UserStatusManager>.Instance.IsUnlimitedMoney = isUnlimitedMoneyToggle.value;
    }
    //--
    public override void UpdateUI()
    {
        //--
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]CHEAT MODE HUD!!!",
                                  DateTime.UtcNow,
                                  GetType().Name,
                                  System.Reflection.MethodBase.GetCurrentMethod().Name),
                             HelperTools.LogLevel.Debug);

        // Stored values are 0-based and are shown plus one. Area 0 is displayed as "1".
        uiCurrentArea.text=(SingletonNode<UserStatusManager>.Instance.CurrentArea+1).ToString();
        uiCurrentStage.text=(SingletonNode<UserStatusManager>.Instance.CurrentStage+1).ToString();
    }

    public void ShowGamePlayMenu()
    {
        uiSelector.Hide("GameSystemMenu");
        isGameSystemMenuVisible=false;

        // Each call flips the visibility, so pressing the same menu button twice opens and then
        // closes it.
        isGamePlayMenuVisible=!isGamePlayMenuVisible;
        if(isGamePlayMenuVisible)
        {
            uiSelector.SetActive("GamePlayMenu");
        }
        else
        {
            uiSelector.Hide("GamePlayMenu");
        }

        // The labels are refreshed from UserStatusManager, which throws away any unsaved edits
        // typed into them.
        UpdateUI();
    }

    public void ShowGameSystemMenu()
    {
        uiSelector.Hide("GamePlayMenu");
        isGamePlayMenuVisible=false;

        isGameSystemMenuVisible=!isGameSystemMenuVisible;
        if(isGameSystemMenuVisible)
        {
            uiSelector.SetActive("GameSystemMenu");
        }
        else
        {
            uiSelector.Hide("GameSystemMenu");
        }

        UpdateUI();
    }

    public void SetAreaAndStageStatus()
    {
        //--
        int area=int.Parse(uiCurrentArea.text);
        area--; //To make it as 0 based
        
        // The area is clamped to 0 through 8. For example, "10" becomes 9 and is then clamped to
        // 8.
        if(area<0)
            area=0;

        if(area>8)
            area=8;

        SingletonNode<UserStatusManager>.Instance.CurrentArea=area;

        //--
        int stage=int.Parse(uiCurrentStage.text);
        stage--; //To make it as 0 based

        if(stage<0)
            stage=0;

        //--
        if(area<8)
        {
            if(stage>5)
                stage=5;
        }
        else
        {
            if(stage>6)//For extra new area storyline
                stage=6;
        }

        SingletonNode<UserStatusManager>.Instance.CurrentStage=stage;
        
        //--
        SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID = SingletonNode<UserStatusManager>.Instance.CurrentArea;
        SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID = SingletonNode<UserStatusManager>.Instance.CurrentStage;        

        // The list is re-initialised first, and then the character from every reward up to the new
        // area and stage is added.
        SingletonNode<UserStatusManager>.Instance.ReInitUserCharacterList();
        var list_reward=SingletonNode<GamePlayManager>.Instance.GetCharacterRewardsUntilNow(SingletonNode<UserStatusManager>.Instance.CurrentArea,
                                                                                           SingletonNode<UserStatusManager>.Instance.CurrentStage);
        foreach (GamePlayManager.CharacterRewardData reward in list_reward)
        {
            SingletonNode<UserStatusManager>.Instance.AddCharacterList(reward.CharName);
        }
    }

    public void ClearAllStagesAndGetAllCharacters()
    {
        GamePlayManager gameplay=SingletonNode<GamePlayManager>.Instance;

        // Area 8 and stage 6 are the highest values that SetAreaAndStageStatus allows, so this
        // jumps to the final stage.
        var area=8;
        SingletonNode<UserStatusManager>.Instance.CurrentArea=area;
        gameplay.CurrentSelectedAreaID = area;

        var stage=6;
        SingletonNode<UserStatusManager>.Instance.CurrentStage=stage;
        gameplay.CurrentSelectedStageID = stage;

        SingletonNode<UserStatusManager>.Instance.ReInitUserCharacterList();
        var list_reward=SingletonNode<GamePlayManager>.Instance.GetCharacterRewardsUntilNow(SingletonNode<UserStatusManager>.Instance.CurrentArea,
                                                                                           SingletonNode<UserStatusManager>.Instance.CurrentStage);
        foreach (GamePlayManager.CharacterRewardData reward in list_reward)
        {
            SingletonNode<UserStatusManager>.Instance.AddCharacterList(reward.CharName);
        }
 
        // After this call the labels show "9" and "7".
        UpdateUI();
    }
    
    public void SetInvisibleAllChange()
    {

    }

    public void SetInvisibleLeaderChange()
    {

    }

    public void ClearGame()
    {

    }

    public void LostGame()
    {
    }

    public void BossSpawn()
    {
    }

    public void WinBoss()
    {
    }




}//End of ClassName.
