/*
 * Plays the decide sound, then pushes an OnPauseClicked event to the default controller.
 */
using UnityEngine;

public class GamePlayHudUIUIEvent : DRANETECEventReceiver
{
    #region UIEvent

    public void PauseButtonClick()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);

        SingletonNode<ViewManager>.Instance.PushEventData(DefaultController, new UIHelpers.UIEventData("OnPauseClicked"));
    }

	#endregion
}
