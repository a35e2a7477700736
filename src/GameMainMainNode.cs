/*
 * Shows the splash screen when the node starts, then on each Update drains the splash controller's
 * event queue until it is empty. A "GoToStartUp" event fires the "StartUp" action through
 * TriggerAction and removes the splash view. Init must run first, because Update reads
 * CurrentState as a GameMainState. InterStateMessage only logs.
 */
using System;

using UnityEngine;

public class GameMainMainNode : StateNode
{
	public GameMainMainNode()
	{
	}

	public override void Init(StateMachine current_state)
	{
		this.CurrentState = current_state;

		// If the UI collection has no "GameMain.SplashScreen" entry, nothing is loaded or shown,
		// and Update skips polling too.
		UIHelpers.UIData splash_data = (this.CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.SplashScreen");
		if(splash_data != null)
		{
			splash_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.SplashLayer);
			SingletonNode<ViewManager>.Instance.ChangeView(splash_data.ControllerObject);
		}

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]uuid:{3}", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name,SingletonNode<UserStatusManager>.Instance.GetGUID()));
	}

	[Serializable]
	class TestSave
	{
		public int TestValueA;
		public string TestValueB;

		public TestSave(int a, string b)
		{
			this.TestValueA = a;
			this.TestValueB = b;
		}
	}


	private UIHelpers.UIData cur_data;
	public override void Update()
	{
		// The entry is looked up again on every call instead of being kept from Init.
		cur_data = (this.CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.SplashScreen");
		if (cur_data != null)
		{
			UIHelpers.UIEventData event_data;
			// GetEventData returns false once the queue is empty, so one Update handles every
			// queued event.
			while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data))
			{
				switch (event_data.EventName)
				{
					case "GoToStartUp":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}] GoToStartUp", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name),0);
						// The action is fired before the view is removed, and the loop test then
						// polls the same controller again.
						TriggerAction("StartUp");
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						break;
					default:
						break;
				}
			}

		}
	}

	public override void InterStateMessage(string key, object data)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
	}


	
}
