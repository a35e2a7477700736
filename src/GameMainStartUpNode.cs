/*
 * Runs the startup work once, inside Init. It loads user data and sound settings, runs GameRoot's
 * InitOmotenashi, and then fires the "Loop" action, so the owning machine is told to move on
 * during Init itself. Update, Destroy and UpdatePerFrame do nothing, and InterStateMessage only
 * logs.
 */
using System;

using UnityEngine;

public class GameMainStartUpNode : StateNode
{
	public GameMainStartUpNode()
	{
	}

	public override void Init(StateMachine current_state)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
		this.CurrentState = current_state;
		initUserData();
		initOmotenashi();
		TriggerAction("Loop");
	}
	void initUserData()
	{
		SingletonNode<UserStatusManager>.Instance.LoadUserData();
		SingletonNode<SoundManager>.Instance.LoadSettingData();
	}

	void initOmotenashi()
	{
		SingletonNode<GameRoot>.Instance.InitOmotenashi();
	}

	public override void Update()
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
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
	}
}
