using System;
using UnityEngine;

/// <summary>
/// Runs the current state method once a frame; a state method builds its node while
/// CurrentStateNode is null and updates it afterwards.
/// </summary>
public class StateMachine : MonoBehaviour
{
	private Action currentState;

	public StateNode CurrentStateNode { get; set; }

	/// <summary>
	/// Starts the machine again from its first state; StateMachineManager calls it on each spawn.
	/// </summary>
	public void StartMachine()
	{
		InitState();
	}

	protected virtual void InitState()
	{
	}

	protected virtual void AlwaysUpdate(float smoothDeltaTime)
	{
	}

	/// <summary>
	/// Destroys the current node and clears it, so the new state builds its own on the next tick.
	/// </summary>
	protected void SwitchState(Action state_method)
	{
		StateNode old_node = CurrentStateNode;
		CurrentStateNode = null;
		currentState = state_method;
		if (old_node != null)
		{
			old_node.Destroy();
		}
	}

	protected void ExitState()
	{
		SwitchState(null);
	}

	public void MessageCurrentState<T>(string key, object data)
	{
		if (CurrentStateNode != null)
		{
			CurrentStateNode.InterStateMessage(key, data);
		}
	}

	private void Update()
	{
		if (currentState != null)
		{
			currentState();
		}
		AlwaysUpdate(Time.smoothDeltaTime);
	}
}
