/// <summary>
/// Runs the main screen of the character collection state. Init loads the
/// "CharacterCollection.Main" UI entry's prefabs onto the window layer and makes its controller the
/// current view. Each Update then drains that controller's queued events. "GoToMyPage" plays the
/// decide sound, removes the view and sends "GoToMyPage" to GameMainState. "ShowCharacterDetail"
/// loads the detail popup when needed, hands it the character id and shows it. InterStateMessage
/// only logs its call.
/// </summary>
public class CharacterCollectionMainNode : StateNode
{
	private UIHelpers.UIData cur_data;
	
	public override void Init(StateMachine current_state)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		CurrentState = current_state;
		
		cur_data = (CurrentState as CharacterCollectionState).ListOfUI.GetUIData("CharacterCollection.Main");
		if(cur_data != null)
		{
			cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
		}
		if(cur_data != null && cur_data.ControllerObject != null)
		{
			SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
		}
	}
	
	public override void Update()
	{
		cur_data = (CurrentState as CharacterCollectionState).ListOfUI.GetUIData("CharacterCollection.Main");
		if(cur_data != null)
		{
			UIHelpers.UIEventData ev_data;
			while(SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out ev_data))
			{
				switch(ev_data.EventName)
				{
					case "GoToMyPage":
					
						SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
					
						SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject);
					
						SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage", null);
						break;
					case "ShowCharacterDetail":
						// From here cur_data points at the popup until the end of this event.
						cur_data = (CurrentState as CharacterCollectionState).ListOfUI.GetUIData("CharacterCollection.CharacterDetailPopUp");
						if(!cur_data.IsLoaded)
						{
							cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
						}
						if(cur_data.ControllerObject != null)
						{
							(cur_data.ControllerObject as CharacterDetailPopUpUIController).CharacterID = (int)ev_data.EventParam["character_id"];
							SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
						}
						break;
						
				}
				// The popup case above replaces cur_data, so the main entry is looked up
				// again before the next event is drained.
				cur_data = (CurrentState as CharacterCollectionState).ListOfUI.GetUIData("CharacterCollection.Main");
			}
		}
	}
	
	public override void InterStateMessage (string key, object data)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", System.DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		
	}
}
