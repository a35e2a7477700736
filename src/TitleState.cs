/*
 * Runs the title screen. TitleState starts in its single main state, whose node shows the title
 * view and ads and requests announcement data with a callback that ignores the result. Update
 * drains events from the story window and then from the title view. Pressing start goes to the
 * my-page screen once a saved first-install flag is set. Otherwise it hides the HUD and swaps in
 * the story window, whose stage-select event saves that flag, marks the first adventure and sends
 * the game to the stage screen.
 */
using UnityEngine;
using System;

public class TitleMainNode : StateNode
{
	public TitleMainNode () {}
	
	public override void Init(StateMachine current_state) 
	{
		CurrentState = current_state;
		
		SingletonNode<GameRoot>.Instance.ShowAdds();
		
		showTitle();
		
		// The callback is empty, so a failed fetch is not acted on here.
		SingletonNode<GameRoot>.Instance.FetchAnnouncementInfoData( (is_error) => {
		});
	}
	
	private void showTitle()
	{
		UIHelpers.UIData ui_data = (CurrentState as TitleState).ListOfUI.GetUIData("Title.Main");
		ui_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
		if ( ui_data != null && ui_data.ControllerObject != null ) 
		{
			SingletonNode<ViewManager>.Instance.AppendView(ui_data.ControllerObject);
		}
	}// void
	
	private void removeTitle()
	{
		UIHelpers.UIData ui_data = (CurrentState as TitleState).ListOfUI.GetUIData("Title.Main");
		if ( ui_data != null )
		{
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Removing Title.Main", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
			// Called from Destroy, so the title view is removed whenever this node is torn down.
			SingletonNode<ViewManager>.Instance.RemoveView(ui_data.ControllerObject);
		}// if
	}// void
	
	public override void Update()
	{
		UIHelpers.UIData cur_data = null;
		cur_data	= (CurrentState as TitleState).ListOfUI.GetUIData("Title.StoryWindow");
		if( cur_data != null ) 
		{
			UIHelpers.UIEventData ui_event;
			while ( SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out ui_event) ) 
			{
				switch(ui_event.EventName) 
				{
					case "GoToStageSelect":
						// The flag and the state message are only set after the story window has
						// been removed.
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
							// Once this key is saved, later start presses skip the story window
							// and go to the my-page screen.
							SingletonNode<DataStorageManager>.Instance.Save("Game.IsNotFirstTimeInstalled", true);
							// Read by StageMainNode, which opens the stage screen in its
							// next-stage state once and then clears it.
							SingletonNode<GamePlayManager>.Instance.IsFirstAdventure	= true;
							SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToStage");
						});
						break;
				}//switch
			}//while
		}//if
		
		
		cur_data	= (CurrentState as TitleState).ListOfUI.GetUIData("Title.Main");
		if( cur_data != null ) 
		{
			UIHelpers.UIEventData ui_event;
			while ( SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out ui_event) ) 
			{
				switch(ui_event.EventName) 
				{
					case "OnStartClicked":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OnStartClicked!", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
						
						// Read from storage on every start press.
						bool is_not_first_time_installed	= SingletonNode<DataStorageManager>.Instance.Read<bool>("Game.IsNotFirstTimeInstalled");
						if(is_not_first_time_installed){
							SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
							SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage");
						}else{
							SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("RemoveHud");
							// cur_data now refers to the story window, so the enclosing while
							// keeps polling that controller for the rest of this pass.
							cur_data = (CurrentState as TitleState).ListOfUI.GetUIData("Title.StoryWindow");
							if(cur_data != null) {
								cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
								SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
							}
						}
						break;
					case "OnGarvevikLinkClicked":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OnGarvevikLinkClicked!", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
						// On every click, each link passes its trophy ID with true to
						// UpdateSnsTrophy, then opens the page through Application.OpenURL.
						SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.VISIT_GARVEVIK_SITE, true);
						Application.OpenURL("https://game-site.example/");
						break;
					case "OnCyLinkClicked":
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OnCyLinkClicked!", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
						SingletonNode<UserStatusManager>.Instance.UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum.VISIT_DORTEDOR_SITE, true);
						Application.OpenURL("http://www.studio-site.example/");
						break;
				}//switch
			}//while
		}//if
	}//void
	
	public override void Destroy()
	{
		removeTitle();
	}
	
	public override void InterStateMessage(string key, object data) 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
	}
}

/// <summary>
/// Only one state exists, and its handler acts on "Quit" alone; the title screen otherwise leaves
/// through messages to GameMainState.
/// </summary>
public class TitleState : StateMachine
{
	[SerializeField] public UIHelpers.UICollection ListOfUI;
	
	public TitleState() : base() {}
	
	public void MainState() 
	{
		if( CurrentStateNode == null )
		{
			CurrentStateNode 				= new TitleMainNode();
			CurrentStateNode.TriggerAction 	= TriggerAction_TitleMainState;
			CurrentStateNode.Init(this);
		} else {
			CurrentStateNode.Update();
		}
	} //void
	
	public void TriggerAction_TitleMainState(string message) 
	{
		switch(message) 
		{
			case "Quit":
				ExitState();
				break;
		}// switch
	} // void
	
	protected override void InitState() 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		SwitchState(MainState);
	}
	
	protected override void AlwaysUpdate(float smoothDeltaTime) 
	{
		if( CurrentStateNode != null ) 
		{
			CurrentStateNode.UpdatePerFrame(smoothDeltaTime);
		}
	} //void
}
