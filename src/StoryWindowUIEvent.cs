using UnityEngine;

/// <summary>
/// Any tap on the story window goes on to its next line.
/// </summary>
public class StoryWindowUIEvent : DRANETECEventReceiver
{
	public override void ReceivedEvent(string key, object data, params object[] args)
	{
		switch (key)
		{
			case "ButtonClick":
				SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.TEXT_CONFIRM);
				(DefaultController as StoryWindowUIController).ShowNext();
				break;
		}
	}
}
