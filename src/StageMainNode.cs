/*
 * Runs the stage screen's main state. Init shows the stage main view and ads, and Update drains
 * that view's queued events. These events either hand over to character selection or leave for the
 * my-page screen.
 */
using UnityEngine;

public class StageMainNode : StateNode
{
	public StageMainNode () {}
	
	public override void Init(StateMachine current_state) 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		CurrentState = current_state;
		
		UIHelpers.UIData ui_data = (CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
		ui_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
		if ( ui_data != null && ui_data.ControllerObject != null ) {
			// The title screen sets IsFirstAdventure on its first pass to stage select, and it is
			// cleared here. Only that first entry opens in GO_TO_NEXT_STAGE; later entries open in
			// the overview.
			if( SingletonNode<GamePlayManager>.Instance.IsFirstAdventure ) {
				SingletonNode<GamePlayManager>.Instance.IsFirstAdventure							= false;
				(ui_data.ControllerObject as StageScreenUIController).CurrentUIState	= StageScreenUIController.UIStateEnum.GO_TO_NEXT_STAGE;
			} else {
				(ui_data.ControllerObject as StageScreenUIController).CurrentUIState	= StageScreenUIController.UIStateEnum.OVERVIEW_STATE;
			}// else

			SingletonNode<ViewManager>.Instance.AppendView(ui_data.ControllerObject);	
		}// if
	
		SingletonNode<GameRoot>.Instance.ShowAdds();
	}// void
	
	public override void Update()
	{
		UIHelpers.UIData cur_data									= null;
		cur_data													= (CurrentState as StageState).ListOfUI.GetUIData("Stage.Main");
		if( cur_data != null ) {
			UIHelpers.UIEventData ui_event;
			while ( SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out ui_event) ) 
			{
				switch(ui_event.EventName) 
				{
					case "OnMainCharacterSelection":
						// The view is removed before StageState switches to the
						// character-selection state, whose Init loads and appends Stage.Main
						// again.
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
							TriggerAction.Invoke("MainCharacterSelection");
						});
						break;
					case "OnToMyPageClicked":
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
						SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage");
						break;
				}// switch
			}// while
		}// if
	}// void
	
	public override void Destroy() 
	{

	}// void
	
	public override void UpdatePerFrame(float delta_time) {}
	public override void InterStateMessage(string key, object data) 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
	}
}
