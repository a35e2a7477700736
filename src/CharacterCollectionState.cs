/*
 * Runs the character collection screen as a state machine with one state, MainState. MainState
 * builds its node on the first call and updates it on later calls, and the machine exits when that
 * node triggers "Quit".
 */
using UnityEngine;

public class CharacterCollectionState : StateMachine
{
	[SerializeField]
	public UIHelpers.UICollection ListOfUI;

	protected override void InitState ()
	{
		SwitchState(MainState);
	}

	/// <summary>
	/// Each frame is forwarded to the active node, and frames are skipped while no node exists yet.
	/// </summary>
	protected override void AlwaysUpdate(float smoothDeltaTime)
	{
		if(CurrentStateNode != null)
		{
			CurrentStateNode.UpdatePerFrame(smoothDeltaTime);
		}
	}
	//! メイン
	public void MainState()
	{
		if (CurrentStateNode == null)
		{
			CurrentStateNode = new CharacterCollectionMainNode();
			CurrentStateNode.TriggerAction = TriggerAction_CharacterCollectionMainState;
			CurrentStateNode.Init(this);
		}
		else
		{
			CurrentStateNode.Update();
		}
	}
	
	public void TriggerAction_CharacterCollectionMainState(string message)
	{
		switch(message)
		{
		case "Quit":
			ExitState();
			break;
		}
	}

}
