/*
 * Drives the MyPage screen. Init loads and appends the "MyPage.Main" view and requests
 * announcement info. Each Update polls a fixed series of UI entries: the others menu, settings,
 * inquiry, data restore, tutorial, announcement list, shop window and main. It drains each entry's
 * event queue, and the events open, swap or close popups through ViewManager, play UI sounds, open
 * URLs or send messages to GameMainState. All blocks share the cur_data field, so a handler that
 * points it at another entry relies on the reassignment at the end of the loop body to keep
 * polling the right controller. InterStateMessage refreshes the main screen's user status on
 * "UpdateItemStatus".
 */
using System.Collections.Generic;

using System;
using System.Linq.Expressions;

using UnityEngine;

public class MyPageMainNode : StateNode
{
	public MyPageMainNode()
	{
	}

	public override void Init(StateMachine current_state)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
		this.CurrentState = current_state;
		// CurrentState must be set before this lookup, because every method here casts it to
		// MyPageState.
		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
		if (cur_data != null)
		{
			// Load and Show UI
			if (!cur_data.IsLoaded)
			{
				// Runs only on the first load; an entry that is already loaded keeps its existing
				// controller.
				cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
			}
			// When loading leaves no controller object, nothing is appended, and the later Main
			// block polls a null controller.
			if (cur_data.ControllerObject != null)
			{
				SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
			}
		}

		// The callback ignores is_error, so success and failure of the announcement fetch look the
		// same here.
		SingletonNode<GameRoot>.Instance.FetchAnnouncementInfoData((is_error) =>
		{
		});
	}




	/// <summary>
	/// Holds whichever UI entry is being handled at the moment; Init, Update, showTutorialPopUp,
	/// the tutorial callback and InterStateMessage all overwrite it.
	/// </summary>
	UIHelpers.UIData cur_data;
	public override void Update()
	{
		// cur_data is shared by every block below and reassigned inside cases, so each block looks
		// its UI data up again before polling and again after each event.
		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			// Event draining stops only when the queue is empty; a case that reassigns cur_data
			// points it back at this popup before the next loop test polls.
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					// Closes the popup container, removes the main view, asks GameMainState for
					// "GoToTitle" and stops "MyPage_BGM" in step with the main view's transition.
					// If the Main entry is missing, only the popup closes.
					case "GoToTitle":
						SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
						if (cur_data != null)
						{
							SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
							SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToTitle");
							SingletonNode<SoundManager>.Instance.StopUIClipSyncWithUITransition("MyPage_BGM", cur_data.TransitionObject);
						}
						break;
					case "SaveData":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.DataRestorePopUp");
						// The restore popup's prefab is loaded each time this event arrives and is
						// then handed to ChangePopUpWithContainer.
						cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
						if (cur_data != null && cur_data.ControllerObject != null)
						{
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;
					case "Option":
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
						// Option and Inquiry load their prefabs on every event, without the
						// IsLoaded check that Init uses.
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.SettingsPopUp");
						if (cur_data != null)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;
					case "Inquiry":
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.InquiryPopUp");
						if (cur_data != null)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;
					case "UserAgreements":
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
						// Only opens the agreement URL; the popup stack is left as it is.
						Application.OpenURL(SingletonNode<CommunicationManager>.Instance.GetUserAgreementUrl());
						break;
					case "Tutorial":
						// Closes the popup and builds the parameter dictionary that
						// showTutorialPopUp reads: index "Tutorial.All" plus a "cb" action. That
						// action becomes the tutorial's complete_callback, which the tutorial
						// block's OnBack runs.
						SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
						var param = new Dictionary<string, object>();
						param["index"] = "Tutorial.All";
						// The lambda runs later, during the tutorial block's OnBack. It writes the
						// shared cur_data field back to the tutorial entry, so the RemoveView that
						// follows at OnBack targets the same controller.
						Action act = () => {
							cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.TutorialPopUp");
							SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						};
						param["cb"] = act;
						showTutorialPopUp(param);
						break;

					default:
						break;

				}
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
			}
		}

		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.SettingsPopUp");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					// Settings has a single way out: the cancel sound, then back to the others
					// menu.
					case "OnBack":
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
						if (cur_data != null)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;
					default:
						break;
				}
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.SettingsPopUp");
			}
		}

		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.InquiryPopUp");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					// Unlike settings, the inquiry popup's OnBack plays no sound.
					case "OnBack":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
						if (cur_data != null)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;
					case "OnInquiry":
						// The support URL is built from the current user's ID.
						Application.OpenURL(SingletonNode<CommunicationManager>.Instance.GetCustomerSupportUrl(SingletonNode<UserStatusManager>.Instance.GetUserID()));
						break;

					default:
						break;
				}
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.InquiryPopUp");
			}
		}


		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.DataRestorePopUp");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					// After a restore completes, the player is returned to the others menu.
					case "OnCompleted":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
						if (cur_data != null)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;
					// The casts here and below expect the restore entry's controller to be a
					// DataRestorePopUpUIController.
					case "OnConfirmed":
						(cur_data.ControllerObject as DataRestorePopUpUIController).ActiveState = DataRestorePopUpUIController.UIStateEnum.RESULT_STATE;
						(cur_data.ControllerObject as DataRestorePopUpUIController).UpdateUI();
						break;
					// Back works in two steps: RESULT_STATE returns to CONFIRM_STATE inside the
					// popup, and CONFIRM_STATE leaves to the others menu. Any other state does
					// nothing.
					case "OnBack":
						switch ((cur_data.ControllerObject as DataRestorePopUpUIController).ActiveState)
						{
							case DataRestorePopUpUIController.UIStateEnum.CONFIRM_STATE:
								cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
								if (cur_data != null)
								{
									cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
									SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
								}
								break;
							case DataRestorePopUpUIController.UIStateEnum.RESULT_STATE:
								(cur_data.ControllerObject as DataRestorePopUpUIController).ActiveState = DataRestorePopUpUIController.UIStateEnum.CONFIRM_STATE;
								(cur_data.ControllerObject as DataRestorePopUpUIController).UpdateUI();
								break;
						}
						break;
					default:
						break;
				}
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.DataRestorePopUp");
			}
		}

		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.TutorialPopUp");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			// This loop does not reassign cur_data at the end; only the complete_callback changes
			// it, and it sets it to this same tutorial entry.
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					case "OnBack":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]ClosingTutorial", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
						// The key exists only if showTutorialPopUp was given a "cb" entry; without
						// it the view is just removed.
						if (cur_data.ParameterData.ContainsKey("complete_callback"))
						{
							(cur_data.ParameterData["complete_callback"] as Action)();
						}
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						break;
					default:
						break;
				}
			}
		}

		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.AnnouncementListPopUp");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				// Every event name from the announcement list is logged before it is dispatched.
				HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]EvName:{3}", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, event_data.EventName));
				switch (event_data.EventName)
				{
					// Closes the main screen's treasure box but leaves the popup container open.
					// cur_data names Main until the reassignment at the end of the loop.
					case "OnClose":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
						(cur_data.ControllerObject as MyPageScreenUIController).CloseTreasureBox();
						break;
					case "OnBack":
						// From ITEM_STATE, Back returns to the list and redraws. From
						// LIST_STATE_LAST it closes the container and the treasure box.
						switch ((cur_data.ControllerObject as AnnouncementListPopUpUIController).ActiveState)
						{
							case AnnouncementListPopUpUIController.UIStateEnum.ITEM_STATE:
								(cur_data.ControllerObject as AnnouncementListPopUpUIController).ActiveState = AnnouncementListPopUpUIController.UIStateEnum.LIST_STATE_LAST;
								(cur_data.ControllerObject as AnnouncementListPopUpUIController).UpdateUI();
								break;
							case AnnouncementListPopUpUIController.UIStateEnum.LIST_STATE_LAST:
								cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
								SingletonNode<ViewManager>.Instance.ClosePopUpWithContainer();
								(cur_data.ControllerObject as MyPageScreenUIController).CloseTreasureBox();
								break;
						}
						break;
					// The state is set to ITEM_STATE before ShowDetail, so the next OnBack returns
					// to the list. The (int) unboxing throws unless "ItemIndex" holds a boxed int;
					// a boxed long, for example, fails.
					case "ListItemClick":
						(cur_data.ControllerObject as AnnouncementListPopUpUIController).ActiveState = AnnouncementListPopUpUIController.UIStateEnum.ITEM_STATE;
						(cur_data.ControllerObject as AnnouncementListPopUpUIController).ShowDetail((int)event_data.EventParam["ItemIndex"]);
						break;
					default:
						break;
				}
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.AnnouncementListPopUp");
			}
		}

		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.ShopWindow");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					// In this node the shop window's Back only plays the cancel sound, and the
					// window stays open.
					case "OnBack":
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
						break;
					default:
						break;
				}
			}
		}


		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					// Unlike the title path, going to the stage does not stop "MyPage_BGM".
					case "OnGoClicked":
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);

						SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToStage");
						break;
					case "OnToTitleClicked":
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToTitle");
						SingletonNode<SoundManager>.Instance.StopUIClipSyncWithUITransition("MyPage_BGM", cur_data.TransitionObject);
						break;
					case "OnToOthersClicked":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.OthersMenuPopUp");
						cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
						if (cur_data != null && cur_data.ControllerObject != null)
						{
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;

					// The shop is appended on the window layer, not the popup layer, and its
					// prefab is loaded on every event.
					case "ShowShop":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.ShopWindow");
						cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
						if (cur_data != null && cur_data.ControllerObject != null)
						{
							SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
						}
						break;

					// Loaded only once. CharacterID is set before ShowPopUp so the popup opens
					// with that character, and ShowPopUp is used here instead of
					// ChangePopUpWithContainer.
					case "ShowCharacterDetail":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.CharacterDetailPopUp");
						if (!cur_data.IsLoaded)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
						}
						if (cur_data.ControllerObject != null)
						{
							(cur_data.ControllerObject as CharacterDetailPopUpUIController).CharacterID = (int)event_data.EventParam["character_id"];
							SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
						}

						break;

					case "OnToCollectionClicked":
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToCharacterCollection");
						break;
					// The list is forced into LIST_STATE_LAST before it is shown, so the first
					// Back from the list closes it.
					case "OnToAnnounceClicked":
						cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.AnnouncementListPopUp");
						cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);

						if (cur_data != null && cur_data.ControllerObject != null)
						{
							(cur_data.ControllerObject as AnnouncementListPopUpUIController).ActiveState = AnnouncementListPopUpUIController.UIStateEnum.LIST_STATE_LAST;
							SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
						}
						break;

					default:
						break;
				}
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
			}
		}
	}
	private void showTutorialPopUp(object data)
	{
		var param = data as Dictionary<string, object>;
		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.TutorialPopUp");
		if (cur_data != null)
		{
			// Load and Show UI
			if (!cur_data.IsLoaded)
			{
				cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
			}
			if (param.ContainsKey("cb"))
			{
				// The callback is kept in the entry's ParameterData, so it survives until the
				// tutorial block's OnBack reads it.
				cur_data.ParameterData["complete_callback"] = param["cb"];
			}
			switch (param["index"] as string)
			{
				case "Tutorial.All":
					(cur_data.ControllerObject as TutorialPopUpUIController).TutorialIndex = TutorialPopUpUIController.TutorialIndexEnum.TUTORIAL;
					SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_WINDOW_POP);
					SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
					break;

				default:
					break;
			}
		}
	}

	void ShowPopUp(string name)
	{
	}


	public override void Destroy()
	{
	}

	public override void UpdatePerFrame(float delta_time)
	{
	}

	public override void InterStateMessage(string key, object data)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
		switch (key)
		{
			// The refresh happens only when the main entry is already loaded, so an earlier
			// message has no effect.
			case "UpdateItemStatus":
				cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.Main");
				if (cur_data != null && cur_data.IsLoaded)
				{
					(cur_data.ControllerObject as MyPageScreenUIController).UpdateUserStatus();
				}
				break;
			default:
				break;
		}
	}
}
