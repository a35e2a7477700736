using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The stage screen's receiver: the area map, the stage's start screen with its character
/// carousel and auto items, and the clear screen. It drives the controller's actions and pushes the
/// Stage.Main events the stage nodes wait for.
/// </summary>
public class StageScreenUIEvent : DRANETECEventReceiver
{
	private Dictionary<string, object> paramData = null;

	private void Awake()
	{
		paramData = new Dictionary<string, object>();
	}

	private StageScreenUIController stageScreen
	{
		get { return DefaultController as StageScreenUIController; }
	}

	private void pushEvent(string event_name, Dictionary<string, object> param = null)
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
		SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData(event_name, param));
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Event:{3}", System.DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, event_name), (int)HelperTools.DebuggingTypeEnum.GnomeEngine);
	}

	/// <summary>
	/// From the stage's start screen back to the area map.
	/// </summary>
	public void Back()
	{
		pushEvent("OnGoToStage");
	}

	/// <summary>
	/// From the clear screen back to the area map.
	/// </summary>
	public void GameRetire()
	{
		pushEvent("OnGameRetire");
	}

	/// <summary>
	/// Leaves for My Page; the map's music stops.
	/// </summary>
	public void ToMyPageButtonClick()
	{
		SingletonNode<SoundManager>.Instance.StopUIClip("AreaSelect_BGM", 0.2f);
		SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM", 0.2f);
		pushEvent("OnToMyPageClicked");
	}

	/// <summary>
	/// Picks a stage of the area shown; a stage not reached yet is locked and takes no tap.
	/// </summary>
	public void StageSelected(int stage_id)
	{
		int user_area = SingletonNode<UserStatusManager>.Instance.CurrentArea;
		if (stageScreen.CurrentArea > user_area || (stageScreen.CurrentArea == user_area && stage_id > SingletonNode<UserStatusManager>.Instance.CurrentStage))
		{
			return;
		}
		SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID = stageScreen.CurrentArea;
		SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID = stage_id;
		pushEvent("OnMainCharacterSelection");
	}

	/// <summary>
	/// Zooms in on an area of the map (1-based); a locked area takes no tap.
	/// </summary>
	public void AreaSelected(int area)
	{
		if (area - 1 > SingletonNode<UserStatusManager>.Instance.CurrentArea)
		{
			return;
		}
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
		stageScreen.DirectZoomIn(area);
	}

	/// <summary>
	/// Switches an item's auto use; an item none of is owned takes no tap.
	/// </summary>
	private void toggleAutoItem(ShopItemListAsset.ItemIDEnum item_id)
	{
		if (SingletonNode<UserStatusManager>.Instance.GetOwnedItemList(item_id) > 0)
		{
			stageScreen.ToggleAutoItem(item_id);
		}
	}

	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		paramData.Clear();
		switch (key)
		{
			case "Swipe":
				stageScreen.Swipe((Dictionary<string, object>)data);
				break;
			case "ButtonClick":
				DRANETECLayoutBase btn = data as DRANETECLayoutBase;
				if (btn == null)
				{
					break;
				}
				// Map buttons are numbered by name: "Area1".."Area9", "Stage1".."Stage7".
				int number;
				if (btn.name.StartsWith("Area") && int.TryParse(btn.name.Substring(4), out number))
				{
					AreaSelected(number);
					break;
				}
				if (btn.name.StartsWith("Stage") && int.TryParse(btn.name.Substring(5), out number))
				{
					StageSelected(number - 1);
					break;
				}
				switch (btn.name)
				{
					case "ZoomOutButton":
						stageScreen.ResetZoom();
						break;
					case "ToMyPageButton":
						ToMyPageButtonClick();
						break;
					case "BackButton":
						Back();
						break;
					case "CharacterSelectButton":
						pushEvent("OnMainCharacterSelection");
						break;
					case "NextCharacterButton":
						stageScreen.SelectNextMainCharacter();
						break;
					case "PrevCharacterButton":
						stageScreen.SelectPrevMainCharacter();
						break;
					case "BomButton":
						toggleAutoItem(ShopItemListAsset.ItemIDEnum.BOM);
						break;
					case "PotionButton":
						toggleAutoItem(ShopItemListAsset.ItemIDEnum.POTION);
						break;
					case "TrophyButton":
						paramData["area"] = SingletonNode<GamePlayManager>.Instance.CurrentSelectedAreaID;
						paramData["stage"] = SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID;
						pushEvent("OnShowTateInfo", new Dictionary<string, object>(paramData));
						break;
					case "StartButton":
						pushEvent("OnGamePlay");
						break;
					case "NextStageButton":
						pushEvent("OnNextStage");
						break;
					case "TryAgainButton":
						pushEvent("OnTryAgain");
						break;
					case "RetireButton":
						GameRetire();
						break;
				}
				break;
		}
	}
}
