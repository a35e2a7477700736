/*
 * Closes the character detail pop-up on its back button, removing it through ViewManager directly
 * instead of pushing an event.
 */
using UnityEngine;

/// <summary>
/// Character detail pop up user interface event.
/// </summary>
public class CharacterDetailPopUpUIEvent : DRANETECEventReceiver
{
    // For [閉じる] Button
    public void CloseButtonClick()
    {
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_CANCEL);
		SingletonNode<ViewManager>.Instance.RemovePopUp(DefaultController);
    }

    public override void ReceivedEvent(string key, object data, params object[] args)
    {
        switch(key)
        {
            case "ButtonClick":
                DRANETECLayoutBase clicked_gb = data as DRANETECLayoutBase;
                if(clicked_gb != null)
                {
                    switch(clicked_gb.name)
                    {
                        // Only the object named "BackBtn" is handled; other clicks and keys are
                        // ignored.
                        case "BackBtn":
                            CloseButtonClick();
                            break;
                    }
                }
                break;
        }
    }
}
