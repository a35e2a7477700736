/*
 * Drives a world-map stage screen. UpdateUI reads the selected area and stage and the user's
 * progress from singleton managers, then sets up the game-start, game-over or game-clear panel, or
 * zooms the map into an area, depending on CurrentUIState. Character selection shows owned
 * characters in seven slots centred on CurrentActiveCharSelectionIdx, moved by swipes or the
 * next/prev calls. Zoom and camera helpers switch between the whole-map and single-area views, set
 * per-stage lock states and can walk the main character along a stage route, keeping the wall
 * collider on while it moves. Areas are 0-based in fields but 1-based in selector keys such as
 * "area01", and area index 8 uses the whole-map camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// UI controller for the stage screen; UpdateUI must run once before BackButtonEvent reacts,
/// because it clears IsNotUpdatedYet.
/// </summary>
public class StageScreenUIController : DRANETECController
{

	#region SerializedFields
	/// <summary>
	/// Supplies the item-remaining text used for the bomb and potion counts; the other labels read
	/// text through GameRoot's MasterGameText instead.
	/// </summary>
	[SerializeField] GameTextAsset masterGameText;
	/// <summary>
	/// Source of per-area, per-stage mission parameters: ally count, coin reward and the trophy
	/// limits shown on the start and clear panels.
	/// </summary>
	[SerializeField] StageSettingsAsset masterStageSettings;
	/// <summary>
	/// Gives the directional and DIED sprites that simulateGameOverDie swaps on the game-over
	/// character.
	/// </summary>
	[SerializeField] CharacterAssetManager masterCharacter;
	#endregion

	#region Cached References
	Vector3 origBGPos = Vector3.zero;
	Vector3 origBGScale = Vector3.zero;
	Vector3 diffBGScale = Vector3.zero;
	float overviewTimerCounter = 0.0f;
	int overviewAnimState = 0;
	#endregion

	#region WorldMapUI

	/// <summary>
	/// Keyed "F" or "M" from the character's gender; genders other than these two leave the
	/// selector unchanged.
	/// </summary>
	[SerializeField]	DRANETECSelector gameStartCharGenderSelector;
	/// <summary>
	/// Keyed "ON" or "OFF" for auto-equip; its collider is disabled when the user owns no potions.
	/// </summary>
	[SerializeField]	DRANETECSelector characterSelectionPotionIconSelector;
	/// <summary>
	/// Same as the potion selector but for BOM items.
	/// </summary>
	[SerializeField]	DRANETECSelector characterSelectionBOMIconSelector;
	[SerializeField]	UI2DSprite gameOverUICharacter;
	/// <summary>
	/// Slot 0 holds the main character and slots 1 to 15 hold the others, so
	/// populateCharacterResult needs at least 16 entries once 16 or more characters are owned.
	/// </summary>
	[SerializeField]	List<CGAnimCharacterSwitcher> gameClearUICharacters;
	/// <summary>
	/// Seven slots with index 3 as the centre; populateCharacterSelection addresses indices 0 to 6
	/// directly.
	/// </summary>
	[SerializeField]	List<CGAnimCharacterSwitcher> characterSelectUICharacters;
	/// <summary>
	/// Shown only when the user's saved area is 7 or later.
	/// </summary>
	[SerializeField]	UI2DSprite overviewArea8Route;
	/// <summary>
	/// Set to true by ZoomIn and to false by ResetZoom.
	/// </summary>
	bool isOverviewZoomIn = false;
	[SerializeField]	UI2DSprite uiWallCollider;
	/// <summary>
	/// Reads activeInHierarchy, so it also returns false when an inactive parent hides the
	/// collider, even right after setting it true. It is on while the character walks a route, and
	/// BackButtonEvent ignores back presses in overview state while it is on.
	/// </summary>
	public bool WallColliderIsEnable {
		get {return uiWallCollider.gameObject.activeInHierarchy;}
		set {uiWallCollider.gameObject.SetActive(value);}
	}

	/// <summary>
	/// Re-activated on every camera switch; only AREAVIEW_ANIM turns it off.
	/// </summary>
	[SerializeField]	UICamera mainUICam;
	[SerializeField]	UICamera overviewDragUICamera;
	[SerializeField]	UICamera overviewUICamera;
	[SerializeField]	CameraPanning cameraPanner;
	/// <summary>
	/// One world-map area entry; showLockedArea toggles its flag, its lock icon and its click
	/// collider.
	/// </summary>
	[Serializable]
	public class WorldMapAreaIcon {
		public UISprite AreaFlag;
		public UI2DSprite AreaLockIcon;
		public BoxCollider AreaCollider;
	}
	/// <summary>
	/// Record of the area and stage that the last UpdateUI ran with.
	/// </summary>
	int oldAreaID = 0;
	int oldStageID = 0;



	/// <summary>
	/// Each value indexes uiLabelList, so the labels in that list must follow this enum's order.
	/// </summary>
	private enum UILabelListEnum {
		GAME_CLEAR_AREA_TEXT,
		GAME_CLEAR_STAGE_TEXT,
		GAME_OVER_AREA_TEXT,
		GAME_OVER_STAGE_TEXT,
		OVERVIEW_AREA_TEXT,
		START_GAME_TROPHY1_TEXT,
		START_GAME_TROPHY2_TEXT,
		START_GAME_TROPHY3_TEXT,
		START_GAME_AREA_TEXT,
		START_GAME_STAGE_TEXT,
		START_GAME_MISSION_TEXT,
		START_GAME_CHARACTER_NAME_TEXT,
		CHARACTER_SELECTION_POTION_REMAINING_TEXT,
		CHARACTER_SELECTION_BOM_REMAINING_TEXT,
		GAME_CLEAR_COIN_REWARD,
		GAME_CLEAR_BEST_TIME_TEXT,
		GAME_CLEAR_TROPHY1_TEXT,
		GAME_CLEAR_TROPHY2_TEXT,
		GAME_CLEAR_TROPHY3_TEXT,
	}
	/// <summary>
	/// Camera setups applied by switchUICamera.
	/// </summary>
	private enum cameraModeEnum {
		NORMAL,
		OVERVIEW_ALL,
		AREAVIEW,
		AREAVIEW_ANIM
	}
	/// <summary>
	/// Chooses what UpdateUI prepares and what the back button does. SELECTION_STATE has no
	/// UpdateUI branch, and it is the only state in which Swipe acts.
	/// </summary>
	public enum UIStateEnum {
		OVERVIEW_STATE,
		SELECTION_STATE,
		GAMEOVER_STATE,
		GAMECLEAR_STATE,
		NEXT_STAGE_ANIMATION_STATE,
		GAME_START_STATE,
		GO_TO_NEXT_STAGE,
	}
	private enum gameOverAnimCurveIndexEnum {
		BODY_INBALANCE,
		BODY_INBALANCE_DISSOLVE,
		BODY_FALL,
		BODY_DIED_FADE_IN
	}
	#endregion

	#region Serialized Fields
	/// <summary>
	/// Set by outside code before UpdateUI; also read by Swipe and BackButtonEvent.
	/// </summary>
	public UIStateEnum CurrentUIState;
	/// <summary>
	/// Panel switcher keyed "StartGame", "GameOver", "GameClear" and "Overview".
	/// </summary>
	[SerializeField] DRANETECSelector currentSelector;
	/// <summary>
	/// Keyed "area01" to "area09" for a single area, or "all" for the whole map.
	/// </summary>
	[SerializeField] DRANETECSelector currentStageSelector;

	/// <summary>
	/// Indexed by 0-based area; it must hold an entry for every area that ZoomIn or
	/// showLockedStages can reach.
	/// </summary>
	[SerializeField] List<StageController> stageController;
	/// <summary>
	/// One icon per area; showLockedArea walks the whole list.
	/// </summary>
	[SerializeField] List<WorldMapAreaIcon> worldMapIconList;
	/// <summary>
	/// Stopped on every UpdateUI and ResetZoom, and played only in the single-area view.
	/// </summary>
	[SerializeField] StageWaterAnimatorController overviewWaterAnim;
	[SerializeField] CloudAnimationManager cloudManager;
	/// <summary>
	/// Shows the play-again question after the area 8, stage 6 clear and the next-stage question
	/// after any other clear.
	/// </summary>
	[SerializeField] UILabel gameClearQuestionLabel;
	#endregion

	#region Cached References

	/// <summary>
	/// 0-based area; ZoomIn adds 1 to build selector keys and the camera index.
	/// </summary>
	public int CurrentArea = 0;
	/// <summary>
	/// 0-based stage; labels show it plus 1.
	/// </summary>
	public int CurrentStage = 0;
	/// <summary>
	/// Character id, not a list index, taken from the saved main character.
	/// </summary>
	int activeMainCharacter = 0;
	List<int> unlockedCharacterList;
	#endregion


	#region SerializedFields
	[SerializeField]	GameObject ZoomOutButton;	// Shown in area view, click it to zoom out
	#endregion

	#region AnimationCurves
	[SerializeField]	List<AnimationCurve> gameOverAnimationCurve;
	/// <summary>
	/// Index it with UILabelListEnum values.
	/// </summary>
	[SerializeField] List<UILabel> uiLabelList;
	#endregion

	#region Cached References
	/// <summary>
	/// Index into the character list as populateCharacterSelection filters it, which on area 8,
	/// stage 6 lacks the MEISA entry, so it can differ from the UserCharacterList index.
	/// </summary>
	public int CurrentActiveCharSelectionIdx = 0;
	#endregion

	#region SerializedFields
	/// <summary>
	/// Selector i shows TrophyList[i] of the last played stage, so there must be at least as many
	/// selectors as trophies.
	/// </summary>
	[SerializeField]	DRANETECSelector[] gameClearTrophySelector;
	/// <summary>
	/// Same mapping as the clear-panel trophies, but for the selected stage's saved clear data.
	/// </summary>
	[SerializeField]	DRANETECSelector[] gameStartTrophySelector;
	#endregion





	/// <summary>
	/// Rebuilds the screen for CurrentUIState. It first loads the selected area and stage and the
	/// main character, works out the selection index, then fills the matching panel and finally
	/// clears IsNotUpdatedYet.
	/// </summary>
	public override void UpdateUI(){
		SingletonNode<GameRoot>.Instance.ShowAdds();
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]UpdateUI Entered", DateTime.UtcNow,GetType().Name,MethodBase.GetCurrentMethod().Name),HelperTools.DebugFilter.System);

		// Water and clouds stop on every update; ZoomIn starts the water again only in the
		// single-area view.
		overviewWaterAnim.Stop();

		CurrentArea = SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID;
		CurrentStage = SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID;
		GamePlayManager.AreaData areaData = SingletonNode<GamePlayManager>.Instance.GetAreaData(CurrentArea);
		cloudManager.Stop();
		activeMainCharacter = (int)SingletonNode<UserStatusManager>.Instance.GetMainCharacter();
		// IndexOf gives -1 when the main character is not in the owned list, and
		// populateCharacterSelection would then index out of range.
		CurrentActiveCharSelectionIdx = SingletonNode<UserStatusManager>.Instance.UserCharacterList.IndexOf(activeMainCharacter);
		// On area 8, stage 6, populateCharacterSelection leaves character 1 out, so a main character
		// listed after it sits one place earlier in the selection.
		if(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID == 8 && SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 6 && SingletonNode<UserStatusManager>.Instance.UserCharacterList.IndexOf((int)CharacterAssetManager.CharacterNameEnum.MEISA) >= 0 && SingletonNode<UserStatusManager>.Instance.UserCharacterList.IndexOf((int)CharacterAssetManager.CharacterNameEnum.MEISA) < CurrentActiveCharSelectionIdx)
			CurrentActiveCharSelectionIdx--;
		// The extra route becomes visible from saved area 7 onward.
		if(SingletonNode<UserStatusManager>.Instance.CurrentArea >= 7)
			overviewArea8Route.gameObject.SetActive(true);
		else
			overviewArea8Route.gameObject.SetActive(false);

		switch(CurrentUIState){
			case UIStateEnum.GAME_START_STATE:
				//hibana can't be selected on the final stage, fall back to the default character
				if(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID == 8 && SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 6 && activeMainCharacter == (int)CharacterAssetManager.CharacterNameEnum.MEISA){
					// Only the selection index and the saved main character change;
					// activeMainCharacter keeps the value read above.
					CurrentActiveCharSelectionIdx = SingletonNode<UserStatusManager>.Instance.UserCharacterList.IndexOf((int)CharacterAssetManager.CharacterNameEnum.BIISUTO);
					SingletonNode<UserStatusManager>.Instance.SetMainCharacter(CharacterAssetManager.CharacterNameEnum.BIISUTO);
				}
				// Unmutes the BGM and switches from the area-select track to the stage-select
				// track, looping.
				SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM,false);
				
				SingletonNode<SoundManager>.Instance.StopUIClip("AreaSelect_BGM",0.2f);
				SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_GAME_START,0,true,1.0f,1.0f,SoundClipData.ClipType.BGM);
				uiLabelList[(int)UILabelListEnum.START_GAME_AREA_TEXT].text = areaData.AreaName;
				// The stage label is 1-based, so CurrentStage 2 shows "3".
				uiLabelList[(int)UILabelListEnum.START_GAME_STAGE_TEXT].text = (CurrentStage+1).ToString();
				StageSettingsAsset.MissionParameterData missionParameter;
				UserStatusManager.StageClearData stageClearData;
				GameTextAsset.GameTextData gameTextData = masterGameText.GetLocalizationData(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_TEXT, GameTextAsset.LocalizationTargetEnum.JP);
				missionParameter = masterStageSettings.GetMissionParameterData(CurrentArea, CurrentStage);
				// The localized template receives the stage's NumberOfAllies as its only argument.
				uiLabelList[(int)UILabelListEnum.START_GAME_MISSION_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_TEXT, GameTextAsset.LocalizationTargetEnum.JP), missionParameter.NumberOfAllies);
				CharacterAssetManager.CharacterSet charSet = SingletonNode<CharacterAssetManager>.Instance.GetCharSet((CharacterAssetManager.CharacterNameEnum)activeMainCharacter);
				// The gender set here is shown again by populateCharacterSelection for the
				// character actually centred in the list.
				switch(charSet.Gender){
					case CharacterAssetManager.GenderEnum.FEMALE:
						gameStartCharGenderSelector.SetActive("F");
					break;
					case CharacterAssetManager.GenderEnum.MALE:
						gameStartCharGenderSelector.SetActive("M");
					break;
				}
				stageClearData = SingletonNode<UserStatusManager>.Instance.GetStageClearData(CurrentArea,CurrentStage);
				// Trophy values map to selector keys: NONE gives "OFF", BE_LUCKY_NEXT_TIME gives
				// "E", and any other value v gives the letter at 'A' plus v minus 1, so 1 gives
				// "A" and 3 gives "C".
				for(int i =0; i < stageClearData.TrophyList.Length;i++){
					if(stageClearData.TrophyList[i] == (int)StageSettingsAsset.GameTrophyEnum.NONE)
						gameStartTrophySelector[i].SetActive("OFF");
					else if(stageClearData.TrophyList[i] == (int)StageSettingsAsset.GameTrophyEnum.BE_LUCKY_NEXT_TIME)
						gameStartTrophySelector[i].SetActive("E");
					else
						gameStartTrophySelector[i].SetActive(((char) (stageClearData.TrophyList[i] - 1 + (int)'A')).ToString());
					}
					
				// MaxPlayedTime is treated as seconds; only the Minutes and Seconds parts are
				// printed, so 125 shows "02:05" and 3725 also shows "02:05" because the hour is
				// dropped.
				TimeSpan playedTime = new TimeSpan(0,0,(int)missionParameter.TrophyConditions.MaxPlayedTime);

				uiLabelList[(int)UILabelListEnum.START_GAME_TROPHY1_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_TIME_SHORT_TEXT, GameTextAsset.LocalizationTargetEnum.JP),SingletonNode<GameRoot>.Instance.MasterGameText.ConvertToBOLD(string.Format("{0:00}:{1:00}", playedTime.Minutes, playedTime.Seconds)));
				uiLabelList[(int)UILabelListEnum.START_GAME_TROPHY2_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_ALLY_DIED_SHORT_TEXT, GameTextAsset.LocalizationTargetEnum.JP),SingletonNode<GameRoot>.Instance.MasterGameText.ConvertToBOLD(missionParameter.TrophyConditions.MaxDeadAllies.ToString()));
				uiLabelList[(int)UILabelListEnum.START_GAME_TROPHY3_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_ITEM_USED_SHORT_TEXT, GameTextAsset.LocalizationTargetEnum.JP),SingletonNode<GameRoot>.Instance.MasterGameText.ConvertToBOLD(missionParameter.TrophyConditions.MaxUsedItems.ToString()));
				// With no bombs owned, the icon is forced OFF and made unclickable, whatever the
				// auto-equip setting is.
				if(SingletonNode<UserStatusManager>.Instance.GetOwnedItemList(ShopItemListAsset.ItemIDEnum.BOM) == 0){
					characterSelectionBOMIconSelector.collider.enabled = false;
					characterSelectionBOMIconSelector.SetActive("OFF");
				} else {
					characterSelectionBOMIconSelector.collider.enabled = true;
					characterSelectionBOMIconSelector.SetActive(SingletonNode<UserStatusManager>.Instance.IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum.BOM)?"ON":"OFF");
				}
				// Same rule for potions: a zero count disables the toggle.
				if(SingletonNode<UserStatusManager>.Instance.GetOwnedItemList(ShopItemListAsset.ItemIDEnum.POTION) == 0){
					characterSelectionPotionIconSelector.collider.enabled = false;
					characterSelectionPotionIconSelector.SetActive("OFF");
				} else {
					characterSelectionPotionIconSelector.collider.enabled = true;
					characterSelectionPotionIconSelector.SetActive(SingletonNode<UserStatusManager>.Instance.IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum.POTION)?"ON":"OFF");
				}
				// Both labels use the same template, filled with the owned count of each item.
				uiLabelList[(int)UILabelListEnum.CHARACTER_SELECTION_BOM_REMAINING_TEXT].text = string.Format(masterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_CHARACTERSELECT_ITEM_REMAINING_TEXT, GameTextAsset.LocalizationTargetEnum.JP), SingletonNode<UserStatusManager>.Instance.GetOwnedItemList(ShopItemListAsset.ItemIDEnum.BOM));
				uiLabelList[(int)UILabelListEnum.CHARACTER_SELECTION_POTION_REMAINING_TEXT].text = string.Format(masterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_CHARACTERSELECT_ITEM_REMAINING_TEXT, GameTextAsset.LocalizationTargetEnum.JP), SingletonNode<UserStatusManager>.Instance.GetOwnedItemList(ShopItemListAsset.ItemIDEnum.POTION));

				// The selection is filled before the panel is shown, so the centre slot and the
				// name label are set when it appears.
				populateCharacterSelection();
				currentSelector.SetActive("StartGame");
			break;
			case UIStateEnum.OVERVIEW_STATE:
				// Overview zooms straight into CurrentArea without walking the character.
				ZoomIn();
			break;
			case UIStateEnum.GAMEOVER_STATE:
				uiLabelList[(int)UILabelListEnum.GAME_OVER_AREA_TEXT].text = areaData.AreaName;
				// The game-over stage label is also 1-based, for example "STAGE3" for CurrentStage
				// 2.
				uiLabelList[(int)UILabelListEnum.GAME_OVER_STAGE_TEXT].text = "STAGE" + (CurrentStage+1).ToString();
				currentSelector.SetActive("GameOver");
				// The death sequence runs as a coroutine over about one second.
				StartCoroutine(simulateGameOverDie());
			break;
			case UIStateEnum.GAMECLEAR_STATE:
				// The clear panel uses the Old selected area and stage for the name, the question
				// and the mission values, not the current selection.
				areaData = SingletonNode<GamePlayManager>.Instance.GetAreaData(SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID);
				SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM,false);
				SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_GAME_CLEAR,0,true,1.0f,1.0f,SoundClipData.ClipType.BGM);
				uiLabelList[(int)UILabelListEnum.GAME_CLEAR_AREA_TEXT].text = areaData.AreaName;
				// Area 8, stage 6 is the only stage whose clear asks to play again.
				if(SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID == 8 && SingletonNode<GamePlayManager>.Instance.OldSelectedStageID == 6){
					gameClearQuestionLabel.text = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_CLEAR_MISSION_PLAY_AGAIN_QUESTION_TEXT, GameTextAsset.LocalizationTargetEnum.JP);
				} else {
					gameClearQuestionLabel.text = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_CLEAR_MISSION_PLAY_NEXT_STAGE_QUESTION_TEXT, GameTextAsset.LocalizationTargetEnum.JP);
				}

				missionParameter = masterStageSettings.GetMissionParameterData(SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID, SingletonNode<GamePlayManager>.Instance.OldSelectedStageID);
				uiLabelList[(int)UILabelListEnum.GAME_CLEAR_COIN_REWARD].text = missionParameter.CoinReward.ToString();
				playedTime = new TimeSpan(0,0,(int)missionParameter.TrophyConditions.MaxPlayedTime);

				uiLabelList[(int)UILabelListEnum.GAME_CLEAR_TROPHY1_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_TIME_SHORT_TEXT, GameTextAsset.LocalizationTargetEnum.JP),SingletonNode<GameRoot>.Instance.MasterGameText.ConvertToBOLD(string.Format("{0:00}:{1:00}", playedTime.Minutes, playedTime.Seconds)));
				uiLabelList[(int)UILabelListEnum.GAME_CLEAR_TROPHY2_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_ALLY_DIED_SHORT_TEXT, GameTextAsset.LocalizationTargetEnum.JP),SingletonNode<GameRoot>.Instance.MasterGameText.ConvertToBOLD(missionParameter.TrophyConditions.MaxDeadAllies.ToString()));
				uiLabelList[(int)UILabelListEnum.GAME_CLEAR_TROPHY3_TEXT].text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.STAGE_SCREEN_STARTGAME_MISSION_REWARD_ITEM_USED_SHORT_TEXT, GameTextAsset.LocalizationTargetEnum.JP),SingletonNode<GameRoot>.Instance.MasterGameText.ConvertToBOLD(missionParameter.TrophyConditions.MaxUsedItems.ToString()));
				currentSelector.SetActive("GameClear");

				// The trophies and best time come from the last played stage's clear data.
				stageClearData = SingletonNode<UserStatusManager>.Instance.GetLastPlayedStageClearData();
				for(int i =0; i < stageClearData.TrophyList.Length;i++){
					if(stageClearData.TrophyList[i] == (int)StageSettingsAsset.GameTrophyEnum.NONE)
						gameClearTrophySelector[i].SetActive("OFF");
					else if(stageClearData.TrophyList[i] == (int)StageSettingsAsset.GameTrophyEnum.BE_LUCKY_NEXT_TIME)
						gameClearTrophySelector[i].SetActive("E");
					else
						gameClearTrophySelector[i].SetActive(((char) (stageClearData.TrophyList[i] - 1 + (int)'A')).ToString());
				}

				// BestTime in seconds becomes DateTime ticks formatted "mm:ss", so 75.5 shows
				// "01:15"; hours are dropped.
				uiLabelList[(int)UILabelListEnum.GAME_CLEAR_BEST_TIME_TEXT].text = new DateTime(TimeSpan.FromSeconds(stageClearData.BestTime).Ticks).ToString("mm:ss");
				populateCharacterResult();
			break;
			case UIStateEnum.NEXT_STAGE_ANIMATION_STATE:
				// Zooms in and walks the character from the saved stage to the next one.
				ZoomIn(true);
			break;
			case UIStateEnum.GO_TO_NEXT_STAGE:
				// First walks the character, then zooms again without animation, which places the
				// character and sets the Old selected IDs.
				ZoomIn(true,()=>{
					ZoomIn();
				});
			break;
		}
		oldAreaID = CurrentArea;
		oldStageID = CurrentStage;

		// From here on BackButtonEvent is allowed to act.
		IsNotUpdatedYet = false;
	}

	/// <summary>
	/// Walks the character between two stages of the given area with the wall collider on. The
	/// collider is turned off only when the callback is not null, right before it is called.
	/// </summary>
	public void AnimateCharacterToSelectedStage(int start, int end, int area, Action cb){
		WallColliderIsEnable = true;
		StartCoroutine(stageController[area].AnimateCharacterToNextStage(start,end,()=>{
			if(cb != null){
				WallColliderIsEnable = false;
				cb();}
		}));
	}
	/// <summary>
	/// Moves the selection one step right. On area 8, stage 6 the count drops by one when MEISA is
	/// owned, to match the filtered list, and the selection stops at the last entry.
	/// </summary>
	public void SelectNextMainCharacter(){
		int charCount = SingletonNode<UserStatusManager>.Instance.UserCharacterList.Count;
		if(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID == 8 && SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 6 && SingletonNode<UserStatusManager>.Instance.UserCharacterList.Contains((int)CharacterAssetManager.CharacterNameEnum.MEISA))
			charCount--;
		if(CurrentActiveCharSelectionIdx + 1 < charCount){
			CurrentActiveCharSelectionIdx += 1;
			populateCharacterSelection();
		}
	}
	/// <summary>
	/// Moves the selection one step left and stops at index 0.
	/// </summary>
	public void SelectPrevMainCharacter(){
		if(CurrentActiveCharSelectionIdx -1 >= 0){
			CurrentActiveCharSelectionIdx -= 1;
			populateCharacterSelection();
		}
	}
	/// <summary>
	/// The manager flips the auto-equip flag and returns the new state, which the icon of the
	/// matching item then shows; other item types change only the flag.
	/// </summary>
	public void ToggleAutoItem(ShopItemListAsset.ItemIDEnum item_type){
		bool isEquipped = SingletonNode<UserStatusManager>.Instance.ToggleAutoEquippedItem(item_type);
		switch(item_type){
			case ShopItemListAsset.ItemIDEnum.BOM:
				characterSelectionBOMIconSelector.SetActive(isEquipped?"ON":"OFF");
			break;
			case ShopItemListAsset.ItemIDEnum.POTION:
				characterSelectionPotionIconSelector.SetActive(isEquipped?"ON":"OFF");
			break;
		}
	}
	/// <summary>
	/// Over one second of custom time the sprite turns RIGHT, then UP from 0.25, LEFT from 0.5 and
	/// DOWN from 0.75. The loop ends once the clamped ratio reaches exactly 1, and then the DIED
	/// sprite is set.
	/// </summary>
	IEnumerator simulateGameOverDie(){
		float counter = 0f;
		gameOverUICharacter.sprite2D = masterCharacter.GetCharacterSprite((CharacterAssetManager.CharacterNameEnum)activeMainCharacter, CharacterAssetManager.DirectionEnum.RIGHT);
		while(true){
			counter += TimeManagerScript.customDeltaTime;
			float cur_time = Mathf.Clamp(counter/1f,0f,1f);
				
			if (cur_time >= 0.75f)
			{
				gameOverUICharacter.sprite2D = masterCharacter.GetCharacterSprite((CharacterAssetManager.CharacterNameEnum)activeMainCharacter, CharacterAssetManager.DirectionEnum.DOWN);
			}
			else if (cur_time >= 0.5f)
			{
				gameOverUICharacter.sprite2D = masterCharacter.GetCharacterSprite((CharacterAssetManager.CharacterNameEnum)activeMainCharacter, CharacterAssetManager.DirectionEnum.LEFT);
			}
			else if (cur_time >= 0.25f)
			{
				gameOverUICharacter.sprite2D = masterCharacter.GetCharacterSprite((CharacterAssetManager.CharacterNameEnum)activeMainCharacter, CharacterAssetManager.DirectionEnum.UP);
			}

			if(cur_time == 1f)
			{
				break;
			}
			yield return null;
		}
		counter = 0f;
		gameOverUICharacter.sprite2D = masterCharacter.GetCharacterSprite((CharacterAssetManager.CharacterNameEnum)activeMainCharacter, CharacterAssetManager.DirectionEnum.DIED);

	}
	/// <summary>
	/// Resets all seven slots to still, then puts the selected character in slot 3 and up to three
	/// neighbours on each side. For example, index 0 in a list of 5 fills slots 3 to 6 with entries
	/// 0 to 3 and leaves slots 0 to 2 still.
	/// </summary>
	void populateCharacterSelection(){
		for(int i=0;i<7;i++){
			characterSelectUICharacters[i].SetStill();	
		}	
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Selected character:{3}", DateTime.UtcNow,GetType().Name,MethodBase.GetCurrentMethod().Name, CurrentActiveCharSelectionIdx),HelperTools.DebugFilter.System);

		List<int> charList = new List<int>();
		foreach(int i in SingletonNode<UserStatusManager>.Instance.UserCharacterList){charList.Add(i);}
		// On area 8, stage 6 MEISA is left out of the list, matching the count used by
		// SelectNextMainCharacter.
		if(SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID == 8 && SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID == 6){
			charList.Remove((int)CharacterAssetManager.CharacterNameEnum.MEISA);
		}
		// CurrentActiveCharSelectionIdx must be a valid index into this filtered list.
		animateUICharacter(characterSelectUICharacters[3], charList[CurrentActiveCharSelectionIdx]);
		CharacterAssetManager.CharacterSet charSet = SingletonNode<CharacterAssetManager>.Instance.GetCharSet((CharacterAssetManager.CharacterNameEnum)charList[CurrentActiveCharSelectionIdx]);
		switch(charSet.Gender){
			case CharacterAssetManager.GenderEnum.FEMALE:
				gameStartCharGenderSelector.SetActive("F");
			break;
			case CharacterAssetManager.GenderEnum.MALE:
				gameStartCharGenderSelector.SetActive("M");
			break;
		}
		uiLabelList[(int)UILabelListEnum.START_GAME_CHARACTER_NAME_TEXT].text = charSet.Label;
		
		// The entry i places before the selection goes to slot 3 minus i; entries before index 0
		// are skipped.
		for(int i=1;i<=3;i++){
			if(CurrentActiveCharSelectionIdx-i >= 0)
				animateUICharacter(characterSelectUICharacters[3-i], charList[CurrentActiveCharSelectionIdx-i]);
		}
		// The entry i places after the selection goes to slot 3 plus i, as long as it exists in
		// the list.
		for(int i=1;i<=3;i++){
			if(CurrentActiveCharSelectionIdx+i < charList.Count)
				animateUICharacter(characterSelectUICharacters[3+i], charList[CurrentActiveCharSelectionIdx+i]);
		}

	}
	/// <summary>
	/// Shows the main character in slot 0, scales that slot's parent by the number of owned
	/// characters, then fills slots 1 onward with the other characters, taken from the end of the
	/// owned list backwards.
	/// </summary>
	void populateCharacterResult(){
		int charIdx = (int)SingletonNode<UserStatusManager>.Instance.GetMainCharacter();
		animateUICharacter(gameClearUICharacters[0], charIdx);
		
		// More owned characters give a smaller main figure: 1 gives 2, 2 to 3 give 1.9, 4 to 6
		// give 1.7, 7 to 10 give 1.4, 11 to 13 give 1.2, 14 to 15 give 1.1, and 16 gives 1. Any
		// other count leaves the scale as it was.
		switch(SingletonNode<UserStatusManager>.Instance.UserCharacterList.Count){
			case 1:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(2,2,2);
			break;
			case 2:
			case 3:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(1.9f,1.9f,1.9f);
			break;
			case 4:
			case 5:
			case 6:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(1.7f,1.7f,1.7f);
			break;
			case 7:
			case 8:
			case 9:
			case 10:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(1.4f,1.4f,1.4f);
			break;
			case 11:
			case 12:
			case 13:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(1.2f,1.2f,1.2f);
			break;
			case 14:
			case 15:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(1.1f,1.1f,1.1f);
			break;
			case 16:
				gameClearUICharacters[0].transform.parent.localScale = new Vector3(1,1,1);
			break;
		}
		
		int j = 1;
		for(int i=SingletonNode<UserStatusManager>.Instance.UserCharacterList.Count-1;i>=0;i--){
			if(SingletonNode<UserStatusManager>.Instance.UserCharacterList[i] != charIdx){
				animateUICharacter(gameClearUICharacters[j], SingletonNode<UserStatusManager>.Instance.UserCharacterList[i]);
				j++;
				// Stops after 15 other characters, so at most slots 1 to 15 are used.
				if(j > 15)
					break;
			}
		}
	}

	/// <summary>
	/// Loads the walk-down animation for the character from the cache and starts it walking.
	/// Unscaled time keeps it animating even when the time scale is zero.
	/// </summary>
	void animateUICharacter(CGAnimCharacterSwitcher anim_char_switcher, int char_id){
		anim_char_switcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN,0,(CharacterAssetManager.CharacterNameEnum)char_id);
		anim_char_switcher.GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;
		anim_char_switcher.GetAnimator().SetTrigger("DownWalk");
		anim_char_switcher.GetAnimator().SetBool("IsWalking",true);
	}

	/// <summary>
	/// Coroutine that walks the character through every area in turn, one stage step at a time.
	/// Each step waits for the step's callback before the next starts; stage 6 runs only for area
	/// index 8, and the first step of each area starts from stage -1.
	/// </summary>
	IEnumerator TestStageUnLock(){
		currentSelector.SetActive("Overview");

		for(int count = 0;count < stageController.Count;count++){
			showLockedStages(count + 1,false);
			currentStageSelector.SetActive("area" + (count + 1).ToString("00"));
			for(int i =0; i < 7;i++){
				if(i == 6 && count < 8)
					continue;
				bool allow_break = false;
				// Each step gets its own allow_break flag, which the callback sets.
				StartCoroutine(stageController[count].AnimateCharacterToNextStage(i-1,i, ()=>{
					allow_break = true;
				}));
				if(count == 8){
					switchUICamera(cameraModeEnum.OVERVIEW_ALL);
				} else {
					switchUICamera(cameraModeEnum.AREAVIEW);
					cameraPanner.FocusOnIndex(count);

				}
				while(true){
					if(allow_break)
						break;
					yield return null;
				}
			}
		}

		yield return null;
	}
	/// <summary>
	/// Coroutine that walks one route in one area and waits until the callback reports the walk has
	/// finished.
	/// </summary>
	IEnumerator TestStageRun(int start, int end, int area){
		currentSelector.SetActive("Overview");

		bool allow_break = false;

		showLockedStages(area + 1,false);
		currentStageSelector.SetActive("area" + (area + 1).ToString("00"));
		StartCoroutine(stageController[area].AnimateCharacterToNextStage(start,end, ()=>{
			allow_break = true;
		}));

		// Area index 8 is shown with the whole-map camera; other areas focus the panner on that
		// area.
		if(area == 8){
			switchUICamera(cameraModeEnum.OVERVIEW_ALL);
		} else {
			switchUICamera(cameraModeEnum.AREAVIEW);
			cameraPanner.FocusOnIndex(area);
		}
		while(true){
			if(allow_break)
				break;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Coroutine that walks backwards through area indices 1 and 0, from stage 8 to 7 down to 1 to
	/// 0. It skips the step into stage 6 and waits for each step's callback.
	/// </summary>
	IEnumerator TestStageUnLockReversed(){
		currentSelector.SetActive("Overview");
		for(int count = 1;count >=0 ;count--){
			showLockedStages(count + 1,false);
			currentStageSelector.SetActive("area" + (count + 1).ToString("00"));
			for(int i =7; i >=0;i--){
				if(i == 6 && count < 8)
					continue;
				bool allow_break = false;
				StartCoroutine(stageController[count].AnimateCharacterToNextStage(i+1,i,()=>{
					allow_break = true;
				}));
				if(count == 8){
					switchUICamera(cameraModeEnum.OVERVIEW_ALL);
				} else {
					switchUICamera(cameraModeEnum.AREAVIEW);

					cameraPanner.FocusOnIndex(count);

				}
				while(true){
					if(allow_break)
						break;
					yield return null;
				}
			}
			
		}

		yield return null;
	}

	/// <summary>
	/// Returns to the whole-map view: switches back to the world-map music, shows every area with
	/// its locks, stops the water and reshuffles the clouds.
	/// </summary>
	public void ResetZoom(){
		WallColliderIsEnable = true;

		SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM",0.2f);
		SingletonNode<SoundManager>.Instance.PlayUIClip("AreaSelect_BGM", SoundManager.UISoundClipEnum.BGM_WORLD_MAP,0.1f,true,1.0f,1.0f,SoundClipData.ClipType.BGM);
		switchUICamera(cameraModeEnum.OVERVIEW_ALL);
		currentStageSelector.SetActive("all");
		overviewWaterAnim.Stop();
		cloudManager.Resuffle();
		isOverviewZoomIn = false;
		WallColliderIsEnable = false;
	}

	/// <summary>
	/// idx is a 1-based area; it sets both CurrentArea and the manager's selected area to idx minus
	/// 1 before zooming.
	/// </summary>
	public void DirectZoomIn(int idx){
		WallColliderIsEnable = true;
		CurrentArea = SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID = idx - 1;
		ZoomIn();
		WallColliderIsEnable = false;


	}
	/// <summary>
	/// Zooms into CurrentArea and sets its stage locks. It either places the character at once and
	/// sets the Old selected IDs, or walks the character one stage forward and, when the walk
	/// finishes, sends an OnGameRetry event.
	/// </summary>
	public void ZoomIn(bool animate_char = false, Action cb = null){
		isOverviewZoomIn = true;
		int area = CurrentArea + 1;
		SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM,false);
		SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM",0.2f);
		SingletonNode<SoundManager>.Instance.PlayUIClip("AreaSelect_BGM", SoundManager.UISoundClipEnum.BGM_WORLD_MAP,0.1f,true,1.0f,1.0f,SoundClipData.ClipType.BGM);
		currentSelector.SetActive("Overview");
		currentStageSelector.SetActive("area" + area.ToString("00"));
		
		// Area 9 (index 8) uses the whole-map camera. The zoom-out button is turned on after the
		// switch because the OVERVIEW_ALL switch hides it.
		if(area == 9){
			switchUICamera(cameraModeEnum.OVERVIEW_ALL);
			ZoomOutButton.gameObject.SetActive(true);
		} else {
			switchUICamera(cameraModeEnum.AREAVIEW);
			cameraPanner.FocusOnIndex(area-1);
			overviewWaterAnim.Play();
		}
		
		showLockedStages(area,animate_char);

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]ZoomIn idx:{3}", DateTime.UtcNow,GetType().Name,MethodBase.GetCurrentMethod().Name, area.ToString("00")),HelperTools.DebugFilter.DebugMore);
		GamePlayManager.AreaData areaData = SingletonNode<GamePlayManager>.Instance.GetAreaData(area-1);
		uiLabelList[(int)UILabelListEnum.OVERVIEW_AREA_TEXT].text = areaData.AreaName;
		currentStageSelector.SetActive("area" + area.ToString("00"));

		int userArea = SingletonNode<UserStatusManager>.Instance.CurrentArea;
		int userStage = SingletonNode<UserStatusManager>.Instance.CurrentStage;
		// Without animation the character is placed right away. In the user's current area it
		// stands on the saved stage, and the next stage becomes the Old selected stage. In an area
		// already passed it stands on stage 5 with stage 6 selected. In a later area it is not
		// placed.
		if(!animate_char){
			SingletonNode<GamePlayManager>.Instance.OldSelectedAreaID = userArea;
			if(userArea == (area-1)){
				SingletonNode<GamePlayManager>.Instance.OldSelectedStageID = userStage + 1;
				stageController[area-1].SetActiveCharacter(userStage, (int)SingletonNode<UserStatusManager>.Instance.GetMainCharacter());
			}
			if(userArea > (area-1)){
				SingletonNode<GamePlayManager>.Instance.OldSelectedStageID = 6;
				stageController[area-1].SetActiveCharacter(5, (int)SingletonNode<UserStatusManager>.Instance.GetMainCharacter());
			}
			if(cb != null)
				cb();
		} else {
			// The wall collider stays on during the walk; the lambda turns it off only when a
			// callback was given.
			WallColliderIsEnable = true;
			// Stage Animation
			StartCoroutine(stageController[area-1].AnimateCharacterToNextStage(userStage,userStage+1,()=>{
				SingletonNode<ViewManager>.Instance.PushEventData(this, new UIHelpers.UIEventData("OnGameRetry"));
				if(cb != null){
					WallColliderIsEnable = false;
					cb();}
			}));
		}
	}
	public void Panning(Dictionary<string, object> param){
	}
	/// <summary>
	/// Acts only in SELECTION_STATE. param must contain a Vector2 under "direction". A mostly
	/// horizontal swipe to the right selects the previous character and one to the left selects the
	/// next; vertical or diagonal-tie swipes are ignored.
	/// </summary>
	public void Swipe(Dictionary<string, object> param){
		if(CurrentUIState != UIStateEnum.SELECTION_STATE)
			return;
		Vector2	dir = (Vector2)param["direction"];
		if(Mathf.Abs(dir.x) > Mathf.Abs(dir.y) ){
			if(dir.x > 0){
				SelectPrevMainCharacter();
			} else {
				SelectNextMainCharacter();
			}
		}
	}
	/// <summary>
	/// Shows the flag only on the user's area and unlocks every area up to it. For example, with
	/// user_active_area 2, icons 0 to 2 are clickable and the rest show their lock.
	/// </summary>
	void showLockedArea(int user_active_area){
	    for(int i = 0; i<worldMapIconList.Count;i++){
	    	if(i == user_active_area){
	    		worldMapIconList[i].AreaFlag.gameObject.SetActive (true);
	    	} else {
	    		worldMapIconList[i].AreaFlag.gameObject.SetActive (false);
	    	}
	    	if(i <= user_active_area){
		    	worldMapIconList[i].AreaLockIcon.gameObject.SetActive (false);
		    	worldMapIconList[i].AreaCollider.enabled = true;
			}       
			else {
		    	worldMapIconList[i].AreaLockIcon.gameObject.SetActive (true);
		    	worldMapIconList[i].AreaCollider.enabled = false;
			}
	    }
	}
	/// <summary>
	/// Sets the lock state of each stage of 1-based area idx by comparing the saved progress with
	/// CurrentArea, not with idx. Stage 6 is handled only when idx is 9.
	/// </summary>
	void showLockedStages(int idx, bool is_animating = false) {
		int userArea = SingletonNode<UserStatusManager>.Instance.CurrentArea;
		int userStage = SingletonNode<UserStatusManager>.Instance.CurrentStage;
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]CurStage:{3} CurArea:{4} SaveStage:{5} SaveArea:{6} idx:{7}", DateTime.UtcNow,GetType().Name,MethodBase.GetCurrentMethod().Name, CurrentStage, CurrentArea, userStage, userArea, idx),HelperTools.DebugFilter.DebugMore);
		for(int i =0; i < 7; i++){
			if(i == 6 && idx < 9)
				continue;
			// A saved area behind the viewed one locks everything, and one ahead unlocks
			// everything. In the same area, stages after the saved stage are locked, so saved
			// stage 2 leaves stages 0 to 2 open and 3 to 5 locked.
			if(userArea < CurrentArea)
			{
				stageController[idx-1].SetLock(i, true);
			} else if(userArea > CurrentArea)
			{
				stageController[idx-1].SetLock(i, false);
			} else {
				if(userStage < i) {
					stageController[idx-1].SetLock(i, true);
				} else if(userArea == 8 && userStage == i && is_animating){
					stageController[idx-1].SetLock(i, false, true);
				}	
				else {
					stageController[idx-1].SetLock(i, false);
				}				
			}
		}
	}
	/// <summary>
	/// Turns the main UI camera on first, then sets the overview cameras, the area label and the
	/// zoom-out button for the mode. OVERVIEW_ALL also refreshes the area icons from the saved
	/// area, and AREAVIEW_ANIM turns the main camera back off and leaves the button as it is.
	/// </summary>
	private void switchUICamera(cameraModeEnum cam_mode){
		mainUICam.gameObject.SetActive(true);
		switch(cam_mode){
			case cameraModeEnum.NORMAL:
				overviewUICamera.gameObject.SetActive(false);
				overviewDragUICamera.gameObject.SetActive(false);
			break;
			case cameraModeEnum.OVERVIEW_ALL:
				int userArea = SingletonNode<UserStatusManager>.Instance.CurrentArea;
				uiLabelList[(int)UILabelListEnum.OVERVIEW_AREA_TEXT].gameObject.SetActive(false);
				showLockedArea(userArea);
				overviewUICamera.gameObject.SetActive(true);
				overviewDragUICamera.gameObject.SetActive(false);
				ZoomOutButton.gameObject.SetActive(false);
			break;
			case cameraModeEnum.AREAVIEW:
				uiLabelList[(int)UILabelListEnum.OVERVIEW_AREA_TEXT].gameObject.SetActive(true);
				overviewUICamera.gameObject.SetActive(false);
				overviewDragUICamera.gameObject.SetActive(true);
				ZoomOutButton.gameObject.SetActive(true);
			break;
			case cameraModeEnum.AREAVIEW_ANIM:
				mainUICam.gameObject.SetActive(false);
				uiLabelList[(int)UILabelListEnum.OVERVIEW_AREA_TEXT].gameObject.SetActive(true);
				overviewUICamera.gameObject.SetActive(false);
				overviewDragUICamera.gameObject.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Ignored until UpdateUI has run. It then maps the back press to the event script's handler
	/// for the start, clear or overview state; other states do nothing.
	/// </summary>
	public void BackButtonEvent(){
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", DateTime.UtcNow,GetType().Name,MethodBase.GetCurrentMethod().Name),HelperTools.DebugFilter.System);
		if(IsNotUpdatedYet == true){
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!", DateTime.UtcNow,GetType().Name,MethodBase.GetCurrentMethod().Name),HelperTools.DebugFilter.System);
			return;
		}
		StageScreenUIEvent stageScreenUIEventScript = GetComponent<StageScreenUIEvent>();
		switch(CurrentUIState){
			case UIStateEnum.GAME_START_STATE:
				stageScreenUIEventScript.Back();
			break;
			case UIStateEnum.GAMECLEAR_STATE:
				stageScreenUIEventScript.GameRetire();
			break;
			case UIStateEnum.OVERVIEW_STATE:
				// While a character walk keeps the wall collider on, back presses on the overview
				// are dropped.
				if(WallColliderIsEnable){
					return;
				}
				stageScreenUIEventScript.ToMyPageButtonClick();
			break;
		}
	}
}
