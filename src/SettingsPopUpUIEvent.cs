/*
 * Maps clicks on the settings pop-up to actions. Each of the three toggles plays the decide clip
 * and calls the matching SettingsPopUpUIController method through DefaultController, while the
 * back button pushes OnBack to the ViewManager.
 */
using UnityEngine;

public class SettingsPopUpUIEvent : DRANETECEventReceiver
{
	public void BackButton()
	{
		// Also reached from the controller's BackButtonEvent; unlike the toggles, no sound plays
		// here.
		SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnBack"));
	}

	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch(key)
		{
		case "ButtonClick":
			DRANETECLayoutBase layout = data as DRANETECLayoutBase;
			if(layout != null)
			{
				switch(layout.name)
				{
				case "BGMToggle":
					SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
					(DefaultController as SettingsPopUpUIController).ToggleEnableBGM();
					break;
				case "SEToggle":
					SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
					(DefaultController as SettingsPopUpUIController).ToggleEnableSE();
					break;
				case "FlickToggle":
					SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);
					(DefaultController as SettingsPopUpUIController).ToggleEnableMiniMap();
					break;
				case "BackBtn":
					BackButton();
					break;
				}
			}
			break;
		}
	}
}
