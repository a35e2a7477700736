using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// The story window: plays a scenario through the ScenarioManager, each line shown with its
/// speaker's portrait until a tap, and pushes "GoToStageSelect" at the scenario's end.
/// </summary>
public class StoryWindowUIController : DRANETECController
{
	[SerializeField]
	private ScenarioManager scenarioManager;
	[SerializeField]
	private ConversationUIHandler conversationHandler;
	/// <summary>
	/// The scenario file under the resources' scenario folder.
	/// </summary>
	[SerializeField]
	private string scenarioName = "opening";

	/// <summary>
	/// Hands the scenario on to its next entry; set while a line waits for a tap.
	/// </summary>
	private Action nextScenarioCB;

	public override void UpdateUI()
	{
		scenarioManager.ParseScenarioByResourceName(scenarioName);
		scenarioManager.Play(playScenario);
		IsNotUpdatedYet = false;
	}

	private void playScenario(ScenarioManager.ScenarioData sc_data, Action done_cb)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Type:{3} Character:{4} Text:{5}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, sc_data.ScenarioType, (CharacterAssetManager.CharacterNameEnum)sc_data.CharacterID, sc_data.TextData));
		if (sc_data.ScenarioType == ScenarioManager.ScenarioEventTypeEnum.ED)
		{
			SingletonNode<ViewManager>.Instance.PushEventData(this, new UIHelpers.UIEventData("GoToStageSelect"));
			return;
		}
		conversationHandler.SetCharacter(sc_data.CharacterID);
		conversationHandler.SetText(sc_data.TextData);
		nextScenarioCB = done_cb;
	}

	/// <summary>
	/// Goes on to the next entry of the scenario once the shown line has been read.
	/// </summary>
	public void ShowNext()
	{
		if (nextScenarioCB != null)
		{
			Action done_cb = nextScenarioCB;
			nextScenarioCB = null;
			done_cb();
		}
	}
}
