using System;

/// <summary>
/// One state of a StateMachine: built and initialised on the state's first tick, updated on the
/// ticks after that, and destroyed when the machine switches away.
/// </summary>
public class StateNode
{
	public StateMachine CurrentState;
	public Action<string> TriggerAction;

	public virtual void Init(StateMachine current_state)
	{
		CurrentState = current_state;
	}

	public virtual void Update()
	{
	}

	public virtual void UpdatePerFrame(float delta_time)
	{
	}

	public virtual void Destroy()
	{
	}

	public virtual void InterStateMessage(string key, object data)
	{
	}
}
