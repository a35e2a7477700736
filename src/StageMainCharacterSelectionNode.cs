/*
 * Runs the stage screen's character-selection step. Init shows the stage main view in its
 * game-start state, and each Update call polls queued UI events, first for the tutorial pop-up and
 * then for the stage main view. Choosing to play stores the selected character as the main one and
 * removes the view. It then goes straight to gameplay or, the first time, shows the tutorial
 * pop-up, whose back event leads to gameplay. Other events open the trophy pop-up, switch the view
 * into selection mode, return to the stage main state or leave for the my-page screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageMainCharacterSelectionNode : StateNode
{
	/// <summary>
	/// Shared by Update and showTutorialPopUp and reassigned between UI entries, so at any point it
	/// holds whichever entry was looked up last.
	/// </summary>
	private UIHelpers.UIData cur_data = null;
	
	public StageMainCharacterSelectionNode () {}
	
	public override void Init(StateMachine current_state) 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		CurrentState = current_state;

		UIHelpers.UIData ui_data = (CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
		ui_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
		if ( ui_data != null && ui_data.ControllerObject != null ) 
		{
			(ui_data.ControllerObject as StageScreenUIController).CurrentUIState	= StageScreenUIController.UIStateEnum.GAME_START_STATE;
			SingletonNode<ViewManager>.Instance.AppendView(ui_data.ControllerObject);	
		}
	}
	
	public override void Update()
	{
		// The tutorial pop-up is polled first; it is only appended by showTutorialPopUp, after the
		// stage main view has been removed.
		cur_data = (CurrentState as StageState).ListOfUI.GetUIData("Stage.TutorialPopUp");
		if( cur_data != null ) 
		{
			UIHelpers.UIEventData ui_event;
			// Drains every queued event for this controller within one Update call.
			while ( SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out ui_event) ) 
			{
				switch(ui_event.EventName) 
				{
					case "OnBack":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]ClosingTutorial", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
						// The view is removed first, and the gameplay transition fires in the
						// removal callback.
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () =>
						{
							TriggerAction.Invoke("GamePlay");
						});
						break;
				}// switch
			}//while
		}// if

		cur_data = (CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
		if( cur_data != null ) 
		{
			UIHelpers.UIEventData ui_event;
			while ( SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out ui_event) ) 
			{
				switch(ui_event.EventName) {
					case "OnShowTateInfo":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OnShowTateInfo", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
						// From here on cur_data points at the trophy pop-up, so the enclosing
						// while condition polls that controller's events for the rest of this pass
						// instead of the stage main view's.
						cur_data = (CurrentState as StageState).ListOfUI.GetUIData("Stage.TrophyPopUp");

						// Loaded into the pop-up layer only once; later requests reuse the loaded
						// controller.
						if ( ! cur_data.IsLoaded ) {
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
						}
						// Mission limits for the area and stage carried in the event parameters;
						// each limit fills the matching localized format string below.
						StageSettingsAsset.MissionParameterData parameterData	= SingletonNode<GameRoot>.Instance.MasterStageSettings.GetMissionParameterData((int)ui_event.EventParam["area"], (int)ui_event.EventParam["stage"]);
						(cur_data.ControllerObject as TrophyDetailPopUpUIController).TrophyID1	= 1;
						(cur_data.ControllerObject as TrophyDetailPopUpUIController).TrophyID2	= 2;
						(cur_data.ControllerObject as TrophyDetailPopUpUIController).TrophyID3	= 3;
						(cur_data.ControllerObject as TrophyDetailPopUpUIController).Description1	= string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_TIME_TEXT, GameTextAsset.LocalizationTargetEnum.JP), parameterData.TrophyConditions.MaxPlayedTime);
						(cur_data.ControllerObject as TrophyDetailPopUpUIController).Description2	= string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_ALLY_DIED_TEXT, GameTextAsset.LocalizationTargetEnum.JP), parameterData.TrophyConditions.MaxDeadAllies);
						(cur_data.ControllerObject as TrophyDetailPopUpUIController).Description3	= string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_ITEM_USED_TEXT, GameTextAsset.LocalizationTargetEnum.JP), parameterData.TrophyConditions.MaxUsedItems);

						SingletonNode<ButtonSelectorManager>.Instance.SetEnable( new List<string>( new string[] {" ",} ));
						SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject, true);
						break;

					case "OnGamePlay":
						SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM", 0.0f);
						
						// The index of the highlighted character is used to look up the user's
						// character list, so it has to stay within that list's range. On area 8,
						// stage 6, the selection leaves character 1 out, so from there on the
						// owned list is one place further.
						int char_idx = (cur_data.ControllerObject as StageScreenUIController).CurrentActiveCharSelectionIdx;
						// Example: the owned list is [4, MEISA, 9] and char_idx is 1. MEISA sits
						// at position 1, which is not past 1, so char_idx becomes 2 and character
						// 9 is chosen. When MEISA is not owned or sits after the highlighted
						// position, the index is kept.
						if(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID == 8 && SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 6 && SingletonNode<UserStatusManager>.Instance.UserCharacterList.IndexOf((int)CharacterAssetManager.CharacterNameEnum.MEISA) >= 0 && SingletonNode<UserStatusManager>.Instance.UserCharacterList.IndexOf((int)CharacterAssetManager.CharacterNameEnum.MEISA) <= char_idx)
							char_idx++;
						// The owned-list value at char_idx is cast to the character enum and
						// stored as the main character.
						SingletonNode<UserStatusManager>.Instance.SetMainCharacter((CharacterAssetManager.CharacterNameEnum)SingletonNode<UserStatusManager>.Instance.UserCharacterList[char_idx]);
						
						// The view is removed first; the callback then decides between the
						// one-time tutorial and gameplay.
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
							if ( ! SingletonNode<UserStatusManager>.Instance.IsGamePlayTutorialFlag ) {
								showTutorialPopUp();
								// Once this flag is true the callback takes the other branch, so
								// later plays go straight to gameplay.
								SingletonNode<UserStatusManager>.Instance.IsGamePlayTutorialFlag = true;
							} else {
								TriggerAction.Invoke("GamePlay");
							}
						});
						break;
					// The node does not change here: only the view's state changes, and the view
					// is redrawn.
					case "OnMainCharacterSelection":
						(cur_data.ControllerObject as StageScreenUIController).CurrentUIState	= StageScreenUIController.UIStateEnum.SELECTION_STATE;
						(cur_data.ControllerObject as StageScreenUIController).UpdateUI();
						break;

					case "OnGoToStage":
						// Returns to StageState's main state once the view is gone.
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
							TriggerAction.Invoke("Main");
						});
						break;

					case "OnToMyPageClicked":
						// Here the removal has no callback, and the message to GameMainState is
						// sent at once.
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage");
						break;
				}//switch
			}//while
		}// if
	}
	
	/// <summary>
	/// Only looks up the pop-up, loads it if needed and appends it; the "OnBack" case in Update
	/// closes it and starts gameplay.
	/// </summary>
	private void showTutorialPopUp(){
		cur_data	= (CurrentState as StageState).ListOfUI.GetUIData("Stage.TutorialPopUp");
		if( cur_data != null ) 
		{
			if ( ! cur_data.IsLoaded ) {
				HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]cur_data:{3}", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, cur_data.UIPrefabs.name), 0);
				cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
			}
			SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);	
		}// if
	}// void

	/// <summary>
	/// Nothing is released here; each event that leaves this node removes its view first.
	/// </summary>
	public override void Destroy() 
	{

	}
	
	public override void UpdatePerFrame(float delta_time) {}
	/// <summary>
	/// Messages from other states are only logged.
	/// </summary>
	public override void InterStateMessage(string key, object data) 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
	}
}
