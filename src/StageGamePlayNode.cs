/*
 * Runs the in-stage gameplay step of the stage state. On entry it unmutes background music, shows
 * the HUD, hides ads and starts the selected area and stage; a coroutine then waits for the HUD
 * and either plays a countdown or, on a retry, unpauses at once. Each frame Update drains queued
 * UI events from the pause, option, tutorial, HUD and stage result views and turns them into
 * popups, view removals and TriggerAction transitions. Gameplay code reaches the node through
 * InterStateMessage, which routes HUD and tutorial updates and the GameOver and GameClear
 * outcomes. On GameClear it records trophies, advances the selection and saved progress, and only
 * then kills the game, so the Old selection IDs saved there are what retry and the reward popup
 * later read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

/// <summary>
/// Every UI lookup casts CurrentState to StageState with as, so this node only works while owned by
/// a StageState; any other owner makes the cast yield null and the ListOfUI access throw.
/// </summary>
public class StageGamePlayNode : StateNode
{
    /// <summary>
    /// Shared handle to the last UI entry looked up by Init, the message handlers, closeGamePlayUI
    /// and the GameClear callback; each of them overwrites it. The coroutines and Update declare a
    /// local of the same name that hides this field.
    /// </summary>
    UIHelpers.UIData cur_data                       = null;

    public StageGamePlayNode() { }

    public override void Init(StateMachine current_state)
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));

        // Must be assigned before any UI lookup below, since every lookup goes through
        // CurrentState.
        this.CurrentState           = current_state;

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Selected Area:{3} Stage:{4}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID, SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID));

        //  Unmute BGM      
        SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM, isMute:false);

        //  Update UI
        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
        if (cur_data != null)
        {
            // Loads the HUD into the gameplay layer. Only when loading succeeded is the pause
            // button disabled and the view appended, and the button stays disabled until
            // startGameLateProcess finishes.
            cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.GamePlayUILayer);
            if (cur_data.IsLoaded) 
            {
                (cur_data.ControllerObject as GamePlayHudUIUIController).UpdatePauseButtonEnable(false);
                SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
            }
        }

        //  Hide adds
        SingletonNode<GameRoot>.Instance.HideAdds();

        //  Start Game
        SingletonNode<GamePlayManager>.Instance.StartGame(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID, SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID, true, () => 
        {
            // Runs once StartGame reports completion; the coroutine is started through
            // CurrentState, which supplies StartCoroutine.
            CurrentState.StartCoroutine(startGameLateProcess());
        });
    }

    /// <summary>
    /// Finishes starting the game. On a normal start it plays the countdown and then starts the
    /// BGM; on a retry it skips the countdown, starts the BGM and unpauses straight away.
    /// </summary>
    IEnumerator startGameLateProcess()
    {
        //  Update UI
        UIHelpers.UIData cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");

        // Polls once per frame until the HUD prefab is loaded, because the countdown and pause
        // button calls below need its controller.
        while(!cur_data.IsLoaded) 
             yield return null;

        // Flag written as true by the OnTryAgain handler in Update before gameplay is re-entered;
        // it selects the branch below.
        bool is_user_retrying = SingletonNode<DataStorageManager>.Instance.Read<bool>(UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_IS_RETRYING_CURENT_STAGE.ToString());

        // The BGM clip is found by offsetting from BGM_AREA01 by the area ID; e.g. area 3 gives
        // BGM_AREA01 + 3.
        int sound_index = (int)SoundManager.UISoundClipEnum.BGM_AREA01 + (SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID);
        // Stages 2 and 5 replace that with BGM_AREA02 in every area except 8; e.g. area 3 stage 5
        // plays BGM_AREA02, while area 8 stage 5 keeps BGM_AREA01 + 8.
        if ((SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 2) || (SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 5))
        {
            if (SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID != 8)
                sound_index = (int)SoundManager.UISoundClipEnum.BGM_AREA02;                                            
        }

        // Normal start: the pause button stays disabled and the game stays paused until the
        // countdown callback runs, which starts the music, enables the button and unpauses, in
        // that order.
        if (!is_user_retrying)
        {
            (cur_data.ControllerObject as GamePlayHudUIUIController).PlayCountDownAnimation(4, 4, () =>
            {                
                SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", (SoundManager.UISoundClipEnum)sound_index, 0, true, 1f, 1f, SoundClipData.ClipType.BGM);

                // Refreshes the captured local with a fresh lookup of the HUD entry before
                // enabling the pause button.
                cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
                (cur_data.ControllerObject as GamePlayHudUIUIController).UpdatePauseButtonEnable(true);

                GameManagerScript.UnpauseGame();
            });            
        }
        else
        {
            // The flag is cleared before anything else so the next regular start plays the
            // countdown again.
            SingletonNode<DataStorageManager>.Instance.Save(UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_IS_RETRYING_CURENT_STAGE.ToString(), false);
            SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", (SoundManager.UISoundClipEnum)sound_index, 0, true, 1f, 1f, SoundClipData.ClipType.BGM);

            cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
            (cur_data.ControllerObject as GamePlayHudUIUIController).UpdatePauseButtonEnable(true);
            GameManagerScript.UnpauseGame();
        }
    }

    /// <summary>
    /// Puts the stage result screen into its next-stage animation state and swaps it in as the
    /// window view, then yields one frame; it is started as a coroutine from the OnNextStage
    /// handler.
    /// </summary>
    IEnumerator nextStageTransition()
    {
        //  Update UI
        UIHelpers.UIData cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
        if (cur_data != null && cur_data.ControllerObject != null)
        {
           (cur_data.ControllerObject as StageScreenUIController).CurrentUIState    = StageScreenUIController.UIStateEnum.NEXT_STAGE_ANIMATION_STATE;
           SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
        }

        yield return null;
    }

    /// <summary>
    /// Pauses gameplay before the popup is loaded, so the game is halted even when the popup entry
    /// does not load; the OnPauseClicked handler has already disabled the pause button.
    /// </summary>
    IEnumerator showPausePopUp()
    {
        //  Pause Game
        GameManagerScript.PauseGame();

        //  Update UI
        UIHelpers.UIData cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.PausePopUp");
        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);

        if (cur_data != null && cur_data.IsLoaded)
        {
            // Labels come from the current selection; the stage label is one-based, so stage ID 0
            // reads STAGE1.
            GamePlayManager.AreaData ad                 = SingletonNode<GamePlayManager>.Instance.GetAreaData(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID);
            (cur_data.ControllerObject as PausePopUpUIController).AreaLabel = ad.AreaName;
            (cur_data.ControllerObject as PausePopUpUIController).StageLabel = "STAGE" + (SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID + 1);
            SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject, false);
        }

        yield return null;
    }

    /// <summary>
    /// Opened from the pause popup's OnOptionClicked event; it does not call PauseGame, unlike
    /// showPausePopUp.
    /// </summary>
    IEnumerator showOptionPopUp()
    {
        //  Update UI
        UIHelpers.UIData cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.OptionPopUp");
        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);

        if (cur_data != null && cur_data.IsLoaded)
        {
            SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject, false);
        }

        yield return null;
    }

    /// <summary>
    /// Called every frame. For each of five UI entries a while loop drains every queued event, so
    /// several events raised in one frame are all handled. Entries are checked in a fixed order:
    /// pause popup, HUD, option popup, tutorial popup, stage result screen.
    /// </summary>
    public override void Update()
    {
        UIHelpers.UIData cur_data = null;
        UIHelpers.UIEventData event_data = null;

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.PausePopUp");
        if (cur_data != null)
        {
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
            {
                switch(event_data.EventName)
                {
                    // Closes the pause popup and replays the countdown; the button stays disabled
                    // and the game paused until the countdown callback enables the button and
                    // unpauses, the same order as a normal start.
                    case "OnResumeGame":
                    {
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OnResumeGame", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));
                        
                        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
                        
                        UIHelpers.UIData hud_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");

                        (hud_data.ControllerObject as GamePlayHudUIUIController).PlayCountDownAnimation(4, 4, () =>
                        {
                            hud_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
                            (hud_data.ControllerObject as GamePlayHudUIUIController).UpdatePauseButtonEnable(true);
                            GameManagerScript.UnpauseGame();
                        });

                        break;
                    }
                    // The pause popup is not closed here; the option popup's OnBack handler below
                    // closes the top popup and reopens the pause popup through showPausePopUp,
                    // which calls PauseGame again.
                    case "OnOptionClicked":
                    {
                        CurrentState.StartCoroutine(showOptionPopUp());
                        break;
                    }
                    // Leaving to stage selection: the popup and HUD are removed and ads shown at
                    // once, and GoToStage is sent to GameMainState only after KillActiveGame
                    // reports completion.
                    case "OnToStageClicked":
                    {
                        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
                        closeGamePlayUI();
                        SingletonNode<GameRoot>.Instance.ShowAdds();
                        SingletonNode<GamePlayManager>.Instance.KillActiveGame(() =>
                        {
                            SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToStage", null);
                        });
                        break;
                    }
                }
            }
        }

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
        if (cur_data != null)
        {
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
            {
                switch(event_data.EventName)
                {
                    // Disables the pause button before the popup coroutine starts; only the resume
                    // countdown callback enables it again.
                    case "OnPauseClicked":
                    {
                        (cur_data.ControllerObject as GamePlayHudUIUIController).UpdatePauseButtonEnable(false);
                        CurrentState.StartCoroutine(showPausePopUp());
                        break;
                    }
                }
            }
        }

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.OptionPopUp");
        if (cur_data != null)
        {
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
            {
                switch(event_data.EventName)
                {
                    case "OnBack":
                    {
                        SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();

                        CurrentState.StartCoroutine(showPausePopUp());
                        break;
                    }
                }
            }
        }

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.TutorialPopUp");
        if (cur_data != null)
        {
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
            {
                switch(event_data.EventName)
                {
                    case "OnBack":
                    {
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]ClosingTutorial", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));

                        // Runs the callback that a ShowTutorialPopUp message stored under
                        // complete_callback before removing the view; the stored value must be an
                        // Action for Invoke to succeed.
                        if (cur_data.ParameterData.ContainsKey("complete_callback"))
                        {
                            (cur_data.ParameterData["complete_callback"] as Action).Invoke();
                        }

                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
                        break;
                    }
                }
            }
        }

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
        if (cur_data != null)
        {
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
            {
                switch(event_data.EventName)
                {
                    case "OnMainCharacterSelection":
                    {
                        // Each result-screen event removes the view first and performs its
                        // transition in RemoveView's completion callback, so the next step starts
                        // only after the view is gone.
                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () =>
                        {
                            TriggerAction.Invoke("MainCharacterSelection");
                        });
                        break;
                    }
                    case "OnNextStage":
                    {
                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () =>
                        {
                            // The selection was already advanced by validateNextStage. If it is
                            // still behind saved progress, the cleared stage lay behind progress
                            // and the flow goes to character selection; otherwise the next-stage
                            // animation plays. E.g. with progress area 4 stage 1, a selection of
                            // area 2 stage 4 takes the first branch; a clear at the progress point
                            // makes progress equal the selection, so the second branch runs.
                            if ((SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID < SingletonNode<UserStatusManager>.Instance.CurrentArea) || ((SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID == SingletonNode<UserStatusManager>.Instance.CurrentArea) && (SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID < SingletonNode<UserStatusManager>.Instance.CurrentStage)))
                            {
                                TriggerAction.Invoke("MainCharacterSelection");
                            }
                            else
                            {
                                CurrentState.StartCoroutine(nextStageTransition());                                
                            }
                        });
                        break;
                    }
                    case "OnTryAgain":
                    {
                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () =>
                        {
                            SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM, isMute:false);
                            SingletonNode<DataStorageManager>.Instance.Save(UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_IS_RETRYING_CURENT_STAGE.ToString(), true);
                            // validateNextStage moved the Current IDs on to the next stage, so the
                            // Old IDs it saved are copied back to replay the stage just cleared;
                            // e.g. after clearing area 2 stage 5, Current is area 3 stage 0 and
                            // this restores area 2 stage 5.
                            SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID = SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID;
                            SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID = SingletonNode<GamePlayManager>.Instance.OldSelectedStageID;
                            TriggerAction.Invoke("GamePlay");
                        });
                        break;
                    }
                    case "OnGameRetry":
                    {
                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () =>
                        {
                            TriggerAction.Invoke("MainCharacterSelection");
                        });
                        break;
                    }
                    case "OnGameRetire":
                    {
                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () =>
                        {
                            TriggerAction.Invoke("Main");
                        });
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares this run's values in GameManagerScript.shieldAchievementValues with the stage's
    /// mission limits to fill three trophy slots, then stores them with the run's clear time as the
    /// stage's clear data. Each slot holds its own nonzero marker (1, 2 or 3) when the limit is
    /// met, else 0.
    /// </summary>
    void calculateGameClearTrophy(int area_id, int stage_id)
    {
        int[] trophy_list = new int[3];

       StageSettingsAsset.MissionParameterData mission_data = SingletonNode<GameRoot>.Instance.MasterStageSettings.GetMissionParameterData(area_id, stage_id);

        //  Best Time Trophy Check
        if (mission_data.TrophyConditions.MaxPlayedTime >= GameManagerScript.shieldAchievementValues.stageClearTime)
        {
            // A limit equal to the run's value still earns the slot; e.g. MaxPlayedTime 120 with a
            // clear time of 95 or 120 sets slot 0 to 1, while a clear time of 121 leaves it 0.
            trophy_list[0] = 1;
        }
        else
        {
            trophy_list[0] = 0; 
        }

        //  Last Char Trophy Check
        if (mission_data.TrophyConditions.MaxDeadAllies >= GameManagerScript.shieldAchievementValues.alliesLost)
        {
            // Same at-or-under comparison for allies lost; slot 1 uses the marker 2.
            trophy_list[1] = 2;
        }
        else
        {            
            trophy_list[1] = 0; 
        }

        //  Aisle Trophy Check
        if (mission_data.TrophyConditions.MaxUsedItems >= GameManagerScript.shieldAchievementValues.itemsUsed)
        {
            // Same comparison for items used; slot 2 uses the marker 3.
            trophy_list[2] = 3;
        }
        else
        {
            trophy_list[2] = 0;
        }

        //  For Calculating Trophy
        SingletonNode<UserStatusManager>.Instance.SetStageClearData(area_id, stage_id, new UserStatusManager.StageClearData() { BestTime = GameManagerScript.shieldAchievementValues.stageClearTime, TrophyList = trophy_list });
    }

    /// <summary>
    /// Grants the coin and character rewards for the cleared stage, reports platform trophies,
    /// moves the selection to the following stage and raises saved progress when the new selection
    /// is further ahead. GameClear calls it after calculateGameClearTrophy, which needs the
    /// selection before it is advanced here.
    /// </summary>
    void validateNextStage()
    {
        int area_id                 = SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID;
        int stage_id                = SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID;

        // Keeps the cleared stage so OnTryAgain and the GameClear reward popup can still find it
        // after the selection moves on.
        SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID = area_id;
        SingletonNode<GamePlayManager>.Instance.OldSelectedStageID = stage_id;

        //  Add Player Coin Rewards
        SingletonNode<UserStatusManager>.Instance.AddCoinReward(area_id, stage_id);

        //  Add New Character
        GamePlayManager.CharacterRewardData character_reward = SingletonNode<GamePlayManager>.Instance.GetCharacterReward(area_id, stage_id);
        // IsGetNewCharacter takes the result of AddCharacterList and is read, then reset, in the
        // GameClear callback that opens the character popup.
        if (character_reward != null)
        {
            SingletonNode<GamePlayManager>.Instance.IsGetNewCharacter = SingletonNode<UserStatusManager>.Instance.AddCharacterList(character_reward.CharName);
        }
        bool new_area_clear = false;
        //  Calculate_Next Stage
        if ((stage_id == 5) && (area_id < 8))
        {            
            // Stage 5 of an area below 8 rolls over: the area-clear trophy is CLEAR_AREA1 offset
            // by the area, and the selection moves to stage 0 of the next area; e.g. area 2 stage
            // 5 becomes area 3 stage 0.
            SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.CLEAR_AREA1 + area_id, true);
            stage_id                = 0;            
            area_id                += 1;
            new_area_clear = true;
        }
        else if ((stage_id == 6) && (area_id == 8))
        {
            // In area 8, stage 6 reports the area-clear trophy but the selection does not move.
            // Every other stage only increments, e.g. area 8 stage 5 becomes stage 6.
            SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.CLEAR_AREA1 + area_id, true);
            new_area_clear = true;            
        }
        else
            stage_id += 1;

        long combined_time;
        float total_time;
        // These checks read CurrentArea before it is raised below, so the OR with new_area_clear
        // and the old area also covers the clear that first reaches that point; e.g. clearing area
        // 2 stage 5 while CurrentArea is still 2 reports the first total.
        if ((SingletonNode<UserStatusManager>.Instance.CurrentArea >= 3) || (new_area_clear && SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID == 2))
        {
            total_time = SingletonNode<UserStatusManager>.Instance.GetTotalBestTimeUntilNow(2, 6);
            // Seconds become milliseconds by truncation; e.g. 83.4567 s gives 83456.
            combined_time = (long)(total_time * 1000f);
            SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.BEST_CLEAR_TIME_AREA1to3, combined_time);
        }
        if ((SingletonNode<UserStatusManager>.Instance.CurrentArea >= 6) || (new_area_clear && SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID == 5))
        {
            total_time = SingletonNode<UserStatusManager>.Instance.GetTotalBestTimeUntilNow(5, 6);
            combined_time = (long)(total_time * 1000f);
            SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.BEST_CLEAR_TIME_AREA1to6, combined_time);

        }
        // The last total is reported when IsGameCompleted is set or when this clear was the area 8
        // stage 6 case.
        if (SingletonNode<UserStatusManager>.Instance.IsGameCompleted || (new_area_clear && SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID == 8))
        {
            total_time = SingletonNode<UserStatusManager>.Instance.GetTotalBestTimeUntilNow(8, 6);
            combined_time = (long)(total_time * 1000f);
            SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.BEST_CLEAR_TIME_AREA1to9, combined_time);
        }

        // The selection now points at the next stage, while the Old IDs keep the cleared one.
        SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID = area_id;
        SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID = stage_id;

        //  Update next Stage
        int temp_area               = SingletonNode<UserStatusManager>.Instance.CurrentArea;
        int temp_stage              = SingletonNode<UserStatusManager>.Instance.CurrentStage;

        //  Save User Status
        if (temp_area < area_id)
        {
            // Progress only moves forward: a higher area sets both area and stage, the same area
            // raises only the stage, and anything behind leaves progress as it was. E.g. with
            // progress area 3 stage 4, a new selection of area 3 stage 5 sets stage 5, while area
            // 2 stage 1 changes nothing.
            SingletonNode<UserStatusManager>.Instance.CurrentArea   = area_id;
            SingletonNode<UserStatusManager>.Instance.CurrentStage  = stage_id;
        }
        if ((temp_area == area_id) && (temp_stage < stage_id))
        {
            SingletonNode<UserStatusManager>.Instance.CurrentStage  = stage_id;
        }
    }

    /// <summary>
    /// Handles UpdateGamePlayUI messages. The data must be a Dictionary&lt;string, object&gt;
    /// holding a string under key, and the gameplay UI is loaded and appended on first use; a key
    /// not listed below does nothing beyond that load.
    /// </summary>
    private void updateGamePlayUI(object data)
    {
        Dictionary<string, object> param            = data as Dictionary<string, object>;

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayUI");
        if (cur_data != null)
        {
            if (!cur_data.IsLoaded)
            {
                HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Loading GamePlayUI", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.GamePlayUILayer);
                SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
            }

            // An optional cb is kept on the entry under complete_callback.
            if (param.ContainsKey("cb"))
            {
                cur_data.ParameterData["complete_callback"] = param["cb"];
            }

            switch (param["key"] as string)
            {
                case "Update.Potion.Auto.Used":
                {
                    if (cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as GamePlayUIUIController).UpdatePotionUsed(2.0f);
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Update.Potion.Auto.Used", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));
                    }
                    break;
                }
                case "Update.Bom.Auto.Used":
                {
                    if (cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as GamePlayUIUIController).UpdateBomUsed(2.0f);
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Update.Bom.Auto.Used", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));
                    }
                    break;
                }
                case "Update.FollowerStatus.Get":
                {
                    // char_name must hold a boxed int; unboxing any other type throws
                    // InvalidCastException before the enum cast.
                    if (cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as GamePlayUIUIController).UpdateFollowerGetStatus((CharacterAssetManager.CharacterNameEnum)(int)param["char_name"], 2.0f);
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Folower Get:{3}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, (int)param["char_name"]));
                    }
                    break;
                }
                case "Update.FollowerStatus.Lost":
                {
                    if (cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as GamePlayUIUIController).UpdateFollowerLostStatus((CharacterAssetManager.CharacterNameEnum)(int)param["char_name"], 2.0f);
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Folower Lost:{3}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, (int)param["char_name"]));
                    }
                    break;
                }
                case "Update.RemainingCharacter.Count":
                {
                    // value must hold a boxed int for the same unboxing reason.
                    if (cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as GamePlayUIUIController).UpdateRemainingCharacterCountText((int)param["value"]);
                        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Remaining:{3}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, (int)param["value"]));
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Acts only when the HUD is already loaded; unlike updateGamePlayUI it never loads the view,
    /// so messages that arrive earlier change nothing.
    /// </summary>
    private void updateGamePlayHudUI(object data)
    {
        Dictionary<string, object> param            = data as Dictionary<string, object>;

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
        if (cur_data != null && cur_data.IsLoaded)
        {
            if (param.ContainsKey("cb"))
            {
                cur_data.ParameterData["complete_callback"] = param["cb"];
            }

            switch (param["key"] as string)
            {
                case "Update.PauseButton.Enable":
                {
                    // value must hold a boxed bool.
                    if (cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as GamePlayHudUIUIController).UpdatePauseButtonEnable((bool)param["value"]);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Loads the tutorial popup once and keeps the optional callback that Update runs when the
    /// popup sends OnBack. It then picks the page from the index string and appends the view with a
    /// pop sound; any other index leaves the popup loaded but not shown.
    /// </summary>
    private void showTutorialPopUp(object data)
    {
        Dictionary<string, object> param            = data as Dictionary<string, object>;

        cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.TutorialPopUp");
        if (cur_data != null)
        {
            if (!cur_data.IsLoaded)
            {
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
            }

            if (param.ContainsKey("cb"))
            {
                cur_data.ParameterData["complete_callback"] = param["cb"];
            }

            switch (param["index"] as string)
            {
                case "Tutorial.Boss":
                {

                    (cur_data.ControllerObject as TutorialPopUpUIController).TutorialIndex = TutorialPopUpUIController.TutorialIndexEnum.BOSS;
                    SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_WINDOW_POP);
                    SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
                    break;
                }
                case "Tutorial.GamePlay":
                {

                    (cur_data.ControllerObject as TutorialPopUpUIController).TutorialIndex = TutorialPopUpUIController.TutorialIndexEnum.GAMEPLAY;
                    SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_WINDOW_POP);
                    SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes only the HUD view, and only when it is loaded; callers show ads and kill the game
    /// themselves.
    /// </summary>
    private void closeGamePlayUI()
    {
        cur_data                       = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.GamePlayHudUI");
        if (cur_data != null && cur_data.IsLoaded)
        {
            SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
        }
    }

    /// <summary>
    /// Entry point for messages from gameplay code; keys not listed are only logged.
    /// </summary>
    public override void InterStateMessage(string key, object data)
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Key:{3}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, key));

        switch (key)
        {
            case "ShowTutorialPopUp":
            {
                showTutorialPopUp(data);                
                break;
            }
            case "UpdateGamePlayUI":
            {
                updateGamePlayUI(data);
                break;
            }
            case "UpdateGamePlayHudUI":
            {
                updateGamePlayHudUI(data);
                break;
            }
            case "GameOver":
            {
                // The HUD is removed and ads shown at once, while the character selection
                // transition waits for KillActiveGame's completion callback.
                closeGamePlayUI();
                SingletonNode<GameRoot>.Instance.ShowAdds();
                SingletonNode<GamePlayManager>.Instance.KillActiveGame(() =>
                {
                    TriggerAction.Invoke("MainCharacterSelection");
                });
                break;
            }
            case "GameClear":
            {
                // Trophies are computed before validateNextStage advances the selection, so they
                // are stored under the stage that was actually cleared.
                calculateGameClearTrophy(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID, SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID);
                validateNextStage();

                closeGamePlayUI();
                SingletonNode<GameRoot>.Instance.ShowAdds();
                SingletonNode<GamePlayManager>.Instance.KillActiveGame(() =>
                {
                    //  Update UI
                    cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
                    // Runs after the game is torn down and opens the stage result screen in its
                    // game-clear state.
                    cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
                    if (cur_data != null && cur_data.ControllerObject != null)
                    {
                        (cur_data.ControllerObject as StageScreenUIController).CurrentUIState = StageScreenUIController.UIStateEnum.GAMECLEAR_STATE;
                        SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);

                         // Uses the Old IDs because the Current IDs already point at the next
                         // stage.
                         GamePlayManager.CharacterRewardData character_reward = SingletonNode<GamePlayManager>.Instance.GetCharacterReward(SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID, SingletonNode<GamePlayManager>.Instance.OldSelectedStageID);
                        // The flag is cleared before the popup is shown, so the character popup
                        // appears once for this clear.
                        if (character_reward != null && SingletonNode<GamePlayManager>.Instance.IsGetNewCharacter)
                        {
                            //  Update Character Detail Popup
                            SingletonNode<GamePlayManager>.Instance.IsGetNewCharacter = false;
                            cur_data = (this.CurrentState as StageState).ListOfUI.GetUIData("Stage.CharacterDetailPopUp");
                            if (!cur_data.IsLoaded)
                            {
                                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                            }

                            if (cur_data.ControllerObject != null)
                            {
                                (cur_data.ControllerObject as CharacterDetailPopUpUIController).CharacterGetFlag   = true;
                                (cur_data.ControllerObject as CharacterDetailPopUpUIController).CharacterID         = (int)character_reward.CharName;
                                SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
                            }                            
                        }
                    }

                });
                break;
            }
        }
    }
}
