/*
 * Top-level game state machine that starts in MainState, moves to StartUpState on "StartUp" and to
 * LoopState on "Loop". A "Quit" from any of the three states exits. Each state method creates its
 * node, wires the matching trigger handler and calls Init the first time it runs while no node is
 * set. On later calls it only forwards to that node's Update.
 */
using UnityEngine;

public class GameMainState : StateMachine
{
	[SerializeField]
	public UIHelpers.UICollection ListOfUI;
	[SerializeField]
	public StateMachineManager CurrentStateMachineManager;
	
	protected override void InitState()
	{
		SwitchState(MainState);
	}

	protected override void AlwaysUpdate(float smoothDeltaTime)
	{
		if(CurrentStateNode != null)
		{
			CurrentStateNode.UpdatePerFrame(smoothDeltaTime);
		}
	}

	/// <summary>
	/// 起動ループ
	/// </summary>
	public void LoopState()
	{
		// The trigger callback is assigned before Init, so a node that triggers during Init
		// already reaches TriggerAction_LoopState.
		if (CurrentStateNode == null)
		{
			CurrentStateNode = new GameMainLoopNode();
			CurrentStateNode.TriggerAction = TriggerAction_LoopState;
			CurrentStateNode.Init(this);
		}
		else
		{
			CurrentStateNode.Update();
		}
	}

	/// <summary>
	/// The loop state reacts only to "Quit", and any other message is ignored.
	/// </summary>
	public void TriggerAction_LoopState(string message)
	{
		switch(message)
		{
		case "Quit":
			ExitState();
			break;
		}
	}

	/// <summary>
	/// 起動メイン
	/// </summary>
	public void MainState()
	{
		if (CurrentStateNode == null)
		{
			CurrentStateNode = new GameMainMainNode();
			CurrentStateNode.TriggerAction = TriggerAction_MainState;
			CurrentStateNode.Init(this);
		}
		else
		{
			CurrentStateNode.Update();
		}
	}

	public void TriggerAction_MainState(string message)
	{
		switch(message)
		{
		// Only the main node's "StartUp" message advances the flow, and unknown messages leave the
		// state unchanged.
		case "StartUp":
			SwitchState(StartUpState);
			break;
		case "Quit":
			ExitState();
			break;
		}
	}

	/// <summary>
	/// 起動開始状態
	/// </summary>
	public void StartUpState()
	{
		if (CurrentStateNode == null)
		{
			CurrentStateNode = new GameMainStartUpNode();
			CurrentStateNode.TriggerAction = TriggerAction_StartUpState;
			CurrentStateNode.Init(this);
		}
		else
		{
			CurrentStateNode.Update();
		}
	}

	public void TriggerAction_StartUpState(string message)
	{
		switch(message)
		{
		// "Loop" hands control to LoopState, which is the last stage in the flow and can only
		// quit.
		case "Loop":
			SwitchState(LoopState);
			break;
		case "Quit":
			ExitState();
			break;
		}
	}

}
