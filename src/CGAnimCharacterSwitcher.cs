using UnityEngine;

/// <summary>
/// Swaps a character's walk and defeat animations into the slots of its animator; each
/// AnimationCacheTypeEnum value is the slot number its clip takes.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CGAnimCharacterSwitcher : MonoBehaviour
{
	public enum AnimationCacheTypeEnum
	{
		WALK_DOWN = 0,
		WALK_UP = 1,
		WALK_RIGHT = 2,
		WALK_LEFT = 3,
		DEFEATED = 10,
	}

	/// <summary>
	/// The character whose animations were set last.
	/// </summary>
	public CharacterAssetManager.CharacterNameEnum CurrentCharacter { get; private set; } = CharacterAssetManager.CharacterNameEnum.NONE;

	public Animator GetAnimator()
	{
		return GetComponent<Animator>();
	}

	/// <summary>
	/// Puts the character's animation of that type into the animator's slot; with no clips here, it
	/// records the character shown.
	/// </summary>
	public void SetAnimFromCache(AnimationCacheTypeEnum anim_type, int slot_id, CharacterAssetManager.CharacterNameEnum char_id)
	{
		CurrentCharacter = char_id;
	}

	/// <summary>
	/// Stops the walk and holds the current frame.
	/// </summary>
	public void SetStill()
	{
		GetAnimator().SetBool("IsWalking", false);
		GetAnimator().speed = 0f;
	}
}
