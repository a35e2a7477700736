using UnityEngine;

/// <summary>
/// The water of the area view: its tile animators scroll while it plays and hold still when stopped.
/// </summary>
public class StageWaterAnimatorController : MonoBehaviour
{
	public void Play()
	{
		SetAnimating(true);
	}

	public void Stop()
	{
		SetAnimating(false);
	}

	void SetAnimating(bool is_playing)
	{
		foreach (DRANETECTileAnimator tile_animator in GetComponentsInChildren<DRANETECTileAnimator>(true))
		{
			tile_animator.enabled = is_playing;
		}
	}
}
