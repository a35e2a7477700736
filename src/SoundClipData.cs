using UnityEngine;

/// <summary>
/// An audio source of a scene object that SoundManager keeps in step with the BGM or SE mute and
/// volume settings once registered.
/// </summary>
public class SoundClipData : MonoBehaviour
{
	public enum ClipType
	{
		NONE,
		BGM,
		SE,
	}

	public AudioSource Source;
	public ClipType AudioType = ClipType.SE;
	public float Volume = 1.0f;
	public bool IsPausing;
}
