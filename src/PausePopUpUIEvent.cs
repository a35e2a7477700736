/*
 * Turns button clicks on the pause pop-up into view events. ReceivedEvent matches the clicked
 * layout's name, and each of the three handlers pushes a named event for the default controller to
 * the ViewManager and plays a button sound.
 */
using UnityEngine;

public class PausePopUpUIEvent : DRANETECEventReceiver
{
	/// <summary>
	/// Each handler sets this before pushing its event, and from then on ReceivedEvent ignores
	/// every event; nothing in this class clears it.
	/// </summary>
	private bool isProcessing = false;

	public void ResumeGame()
	{
		this.isProcessing = true;

		// ポーズ解除
		SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnResumeGame"));

		// Resume plays the start clip, while the option and stage handlers play the decide clip.
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_START, 0, false, 1, 1, SoundClipData.ClipType.SE);
	}

	public void OptionClicked()
	{
		this.isProcessing = true;
		SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnOptionClicked"));

		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
	}

	public void ToStageClicked()
	{
		this.isProcessing = true;
		SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnToStageClicked"));

		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
	}


	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		if (this.isProcessing)return;

		switch(key)
		{
		case "ButtonClick":
			DRANETECLayoutBase layout = data as DRANETECLayoutBase;
			if(layout != null)
			{
				switch(layout.name)
				{
				case "ResumeBtn":
					ResumeGame();
					break;
				case "OptionBtn":
					OptionClicked();
					break;
				case "ToStageBtn":
					ToStageClicked();
					break;
				}
			}
			break;
		}
	}
}
