/*
 * Stops the splash transition on an "OnSkip" event; other keys are ignored.
 */
using UnityEngine;

public class SplashScreenUIEvent : DRANETECEventReceiver {
	
	void Awake() {}
	public override void ReceivedEvent (string key, object data, params object[] args)
	{
		switch (key) {
		case "OnSkip":
			(DefaultController as SplashScreenUIController).StopSplash();
			break;
		}
	}
}
