/*
 * Runs the shop part of MyPageState. Init loads the "MyPage.ShopWindow" prefab into the window
 * layer and appends it. Update drains the window's events and turns "OnBack" into a cancel sound
 * plus the "Main" action, which MyPageState maps back to its main state. InterStateMessage
 * refreshes the main screen's user status on "UpdateItemStatus" when that view is loaded.
 */
using System;
using System.Linq.Expressions;

using UnityEngine;

public class MyPageShopNode : StateNode
{
	public MyPageShopNode()
	{
	}

	public override void Init(StateMachine current_state)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
		this.CurrentState = current_state;

		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.ShopWindow");
		// The prefab is loaded on every Init, without an IsLoaded check.
		cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
		if (cur_data != null && cur_data.ControllerObject != null)
		{
			SingletonNode<ViewManager>.Instance.AppendView(cur_data.ControllerObject);
		}

	}




	UIHelpers.UIData cur_data;
	public override void Update()
	{
		cur_data = (this.CurrentState as MyPageState).ListOfUI.GetUIData("MyPage.ShopWindow");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					case "OnBack":
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);

						// The action is fired from inside the loop, which then keeps polling the
						// shop window until its queue is empty.
						TriggerAction("Main");
						break;
					default:
						break;
				}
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
