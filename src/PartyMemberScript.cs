using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the party's members (leader, followers, and enemies through the leader): grid-step
/// movement, the chain links, grid marking, invincibility and the see-through look.
/// </summary>
public abstract class PartyMemberScript : MonoBehaviour
{
	/// <summary>
	/// Squared distance under which a member counts as standing on its target grid point.
	/// </summary>
	public static float vectorComparePrecision = 0.0001f;

	/// <summary>
	/// The last member of the chain; the leader while it has no followers.
	/// </summary>
	public static Transform tail;

	/// <summary>
	/// Set while the party-wide invincibility of a potion runs.
	/// </summary>
	public static bool isPartyInvincible;

	/// <summary>
	/// Colour of a force field sprite at rest: white, fully transparent.
	/// </summary>
	protected static Color fullTransparentColor = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// Cells per second.
	/// </summary>
	public float movementSpeed;

	/// <summary>
	/// The grid point being walked to, and the one left.
	/// </summary>
	[HideInInspector]
	public Vector2 nextGridPoint, lastGridPoint;

	/// <summary>
	/// The next member down the chain, null at the tail.
	/// </summary>
	[HideInInspector]
	public Transform child;

	protected Animator animator;
	protected SpriteRenderer spriteRenderer;

	protected virtual void Awake()
	{
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Steps toward nextGridPoint at movementSpeed.
	/// </summary>
	public void MoveToNextGridPoint()
	{
		transform.position = Vector3.MoveTowards(transform.position, nextGridPoint, movementSpeed * Time.deltaTime);
	}

	/// <summary>
	/// Picks the next grid point to walk to.
	/// </summary>
	public abstract void GetNextGridPoint();

	/// <summary>
	/// Marks the cell this member walks into; each kind of member marks its own field of the grid.
	/// </summary>
	protected virtual void MarkPositionInGrid()
	{
	}

	/// <summary>
	/// Clears this member's mark from the grid.
	/// </summary>
	protected virtual void UnmarkPositionInGrid()
	{
	}

	public void IncreaseAnimatorSpeed(float speed_delta)
	{
		animator.speed += speed_delta;
	}

	/// <summary>
	/// Makes the member untouchable for a while.
	/// </summary>
	public virtual void ActivateInvincibility(float duration)
	{
		StartCoroutine(ActivateInvincibilityCoroutine(duration));
	}

	/// <summary>
	/// Turns the collider off and the member see-through for the duration.
	/// </summary>
	protected virtual IEnumerator ActivateInvincibilityCoroutine(float duration)
	{
		collider2D.enabled = false;
		SetSeeThrough();
		yield return new WaitForSeconds(duration);
		collider2D.enabled = true;
		SetOpaque();
	}

	public void SetSeeThrough()
	{
		animator.SetBool("isTranslucent", true);
	}

	public void SetOpaque()
	{
		animator.SetBool("isTranslucent", false);
	}

	/// <summary>
	/// Takes the member off the board.
	/// </summary>
	public virtual void Kill()
	{
		UnmarkPositionInGrid();
		gameObject.SetActive(false);
	}
}
