/*
 * Drives the stage screen as a state machine with three states (main, character selection and
 * gameplay), starting in main. Each state method creates, wires and initialises its node when it
 * runs with no current node, and forwards later calls to the node's Update. Nodes ask for a change
 * by passing a message to their TriggerAction, which the matching handler turns into SwitchState
 * or ExitState. Messages a handler has no case for are ignored.
 */
using UnityEngine;

public class StageState : StateMachine
{
	[SerializeField] public UIHelpers.UICollection ListOfUI;

	public StageState() : base() {}
	
	protected override void InitState() 
	{
		SwitchState(MainState);
	}
	
	protected override void AlwaysUpdate(float smoothDeltaTime) 
	{
		// Per-frame ticks reach a node only after a state method has created it.
		if( CurrentStateNode != null ) 
		{
			CurrentStateNode.UpdatePerFrame(smoothDeltaTime);
		}
	} //void

	// - - - - - - - - - - - - - - - - - - - - - - - -
	// GAMEPLAY SETTING STATE
	// - - - - - - - - - - - - - - - - - - - - - - - -
	public void GamePlayState() 
	{
		// A null node marks the first call in this state, so the node is built once and later
		// calls only update it.
		if( CurrentStateNode == null )
		{
			CurrentStateNode 				= new StageGamePlayNode();
			CurrentStateNode.TriggerAction 	= TriggerAction_StageGamePlayState;
			CurrentStateNode.Init(this);
		} else {
			CurrentStateNode.Update();
		}
	} //void
	
	/// <summary>
	/// The gameplay handler accepts every transition, including a return to the main state.
	/// </summary>
	public void TriggerAction_StageGamePlayState(string message) 
	{
		switch(message) 
		{
			case "GamePlay":
				SwitchState(GamePlayState);
				break;
			case "MainCharacterSelection":
				SwitchState(MainCharacterSelectionState);
				break;
			case "Main":
				SwitchState(MainState);
				break;
			case "Quit":
				ExitState();
				break;
		}// switch
	} // void
	
	// - - - - - - - - - - - - - - - - - - - - - - - -
	// MAIN STATE
	// - - - - - - - - - - - - - - - - - - - - - - - -
	public void MainState() 
	{
		if( CurrentStateNode == null )
		{
			CurrentStateNode 				= new StageMainNode();
			CurrentStateNode.TriggerAction 	= TriggerAction_StageMainState;
			CurrentStateNode.Init(this);
		} else {
			CurrentStateNode.Update();
		}
	} //void
	
	/// <summary>
	/// This handler has no "Main" case, so that message does nothing while in the main state.
	/// </summary>
	public void TriggerAction_StageMainState(string message) 
	{
		switch(message) 
		{
			case "GamePlay":
				SwitchState(GamePlayState);
				break;
			case "MainCharacterSelection":
				SwitchState(MainCharacterSelectionState);
				break;
			case "Quit":
				ExitState();
				break;
		}// switch
	} // void
	
	// - - - - - - - - - - - - - - - - - - - - - - - -
	// CHARACTER SELECTION STATE
	// - - - - - - - - - - - - - - - - - - - - - - - -
	public void MainCharacterSelectionState() 
	{
		if( CurrentStateNode == null )
		{
			CurrentStateNode 				= new StageMainCharacterSelectionNode();
			CurrentStateNode.TriggerAction 	= TriggerAction_StageMainCharacterSelectionState;
			CurrentStateNode.Init(this);
		} else {
			CurrentStateNode.Update();
		}
	} //void
	
	/// <summary>
	/// The character-selection handler has no "MainCharacterSelection" case, so re-entering this
	/// state by message is ignored.
	/// </summary>
	public void TriggerAction_StageMainCharacterSelectionState(string message) 
	{
		switch(message) 
		{
			case "GamePlay":
				SwitchState(GamePlayState);
				break;
			case "Main":
				SwitchState(MainState);
				break;
			case "Quit":
				ExitState();
				break;
		}// switch
	} // void
}
