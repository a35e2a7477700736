/*
 * Plays the splash transition and, when it calls back, pushes a "GoToStartUp" event; StopSplash
 * halts it.
 */
using UnityEngine;

public class SplashScreenUIController : DRANETECController
{
	[SerializeField]
	private DRANETECTransition transitioner;

	public override void UpdateUI ()
	{
		transitioner.Play(delegate(int cur_idx) {
			SingletonNode<ViewManager>.Instance.PushEventData(this, new UIHelpers.UIEventData("GoToStartUp"));	
		});
	}

	public void StopSplash() {
		transitioner.Stop();
	}
}
