using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Child PartyMemberScript
/// </summary>
public class FollowerScript : PartyMemberScript {

    #region FIELDS

    /// <summary>
    /// The force field sprite (transition to leader animation)
    /// </summary>
    public SpriteRenderer forceFieldSprite;

    /// <summary>
    /// The crystal sprite (stone ally animation)
    /// </summary>
    public Sprite crystalSprite;

    /// <summary>
    /// The icon sprite (captured ally animation)
    /// </summary>
    public Sprite iconSprite;
    
    /// <summary>
    /// The parent
    /// </summary>
    public Transform parent;
    #endregion

    #region HIDDEN_FIELDS

    /// <summary>
    /// The parent script
    /// </summary>
    [HideInInspector]
    public PartyMemberScript parentScript;

    /// <summary>
    /// Flag for when the ally is captured
    /// </summary>
    public bool isFollowing;

    /// <summary>
    /// Spawner script reference
    /// </summary>
    [HideInInspector]
    public AllySpawnerScript allySpawnerScript;

    /// <summary>
    /// The index of the item in the spawner flags
    /// </summary>
    [HideInInspector]
    public int spawnFlagsIndex;
    
    /// <summary>
    /// The flag that indicates whether ally is temporarily invicible after joining the party
    /// </summary>
    [HideInInspector]
    public bool isTempInvincAfterAdditionToPartyActive;
    #endregion
    
    #region PRIVATE_FIELDS

    /// <summary>
    /// This game object's transform
    /// </summary>
    private Transform transform;

    /// <summary>
    /// The minimap icon animator;
    /// </summary>
    private Animator minimapIconAnimator;

    /// <summary>
    /// The minimap icon sprite renderer;
    /// </summary>
    private SpriteRenderer minimapIconSpriteRenderer;

    /// <summary>
    /// The flag for whether this ally is chasing the ally in front
    /// </summary>
    private bool isChasing;
    #endregion

    #region PRIVATE STATIC FIELDS

    /// <summary>
    /// Cached parameter hashes so SetAnimatorDirection avoids hashing the names every call.
    /// </summary>
    private static int xAxisHash = Animator.StringToHash("xAxis");
    private static int yAxisHash = Animator.StringToHash("yAxis");

    /// <summary>
    /// Added to movementSpeed for the length of one catch-up and subtracted again when it ends, so
    /// the net change is zero.
    /// </summary>
    private static float catchupSpeed = 2.5f;
    #endregion
    
    #region METHODS
    protected override void Awake() {
        base.Awake();
        this.transform = this.GetComponent<Transform>();
        this.isFollowing = false;
        this.isChasing = false;

        // The minimap icon child must be named exactly this, or the two lookups below fail.
        var minimapIconTransform = this.transform.FindChild("captured_ally_icon");
        this.minimapIconAnimator = minimapIconTransform.GetComponent<Animator>();
        this.minimapIconSpriteRenderer = minimapIconTransform.GetComponent<SpriteRenderer>();
    }

    private void OnEnable() {
        // Pooled objects can be enabled before a stage builds the grid; marking is skipped then.
        if (GameManagerScript.grid != null) {
            this.spriteRenderer.sortingLayerID = 9;
            this.spriteRenderer.sortingOrder = -1;
            this.nextGridPoint = this.transform.position;
            this.minimapIconAnimator.enabled = true;

            // World to grid index: position (3, -5) gives x = 2, y = 4. The grid is indexed [row
            // y, column x].
            var x = (int)this.transform.position.x - 1;
            var y = -(int)this.transform.position.y - 1;

            // Only columns 0–18 and rows 0–17 are marked; anything outside is left unmarked.
            if (x > 18 || x < 0) {
                return;
            }
            if (y > 17 || y < 0) {
                return;
            }

            // Assigned, not incremented, so two stone allies in one cell still read 1.
            GameManagerScript.grid[y, x].stoneAlly = 1;
        }
    }
    /// <summary>
    /// Service method for deactivate lifecycle event
    /// </summary>
    private void OnDisable() {
        base.Awake();
        // Returns the pooled object to its stone-ally look and unlinks it from the chain, so the
        // next activation starts clean.
        ResetAnimator();
        this.isFollowing = false;
        this.isChasing = false;
        this.child = null;
        this.parent = null;
        this.parentScript = null;
        this.allySpawnerScript = null;
        this.isTempInvincAfterAdditionToPartyActive = false;
        this.spriteRenderer.sprite = this.crystalSprite;
        this.spriteRenderer.color = Color.white;
        this.spriteRenderer.sortingOrder = 0;
        this.collider2D.enabled = true;
        this.minimapIconAnimator.enabled = false;
        this.forceFieldSprite.enabled = false;
    }

    /// <summary>
    /// Service method to reset animator when deactivating
    /// </summary>
    private void ResetAnimator() {

        this.animator.updateMode = AnimatorUpdateMode.Normal;
        this.animator.Play("idle", 0);
        this.animator.Play("Opaque", 1);
        this.animator.Play("No Spin", 2);
        this.animator.Play("Nothing", 5);
        this.animator.SetBool("isTranslucent", false);
        this.animator.ResetTrigger("isChasing");
        this.animator.SetLayerWeight(3, 0.0f);
        this.animator.SetLayerWeight(4, 0);
        this.animator.speed = 1.0f;
        this.forceFieldSprite.color = fullTransparentColor;
    }

    void Update() {
        // While paused, the chain neither moves nor starts catching up.
        if (GameManagerScript.isGamePaused) {
            return;
        }
        if (this.isFollowing) {
            MoveToNextGridPoint();
            var squaredDistanceFromNextGridPoint = ((Vector2)this.transform.position - this.nextGridPoint).sqrMagnitude;
            var squaredDistanceFromParent = ((Vector2)this.transform.position - (Vector2)parent.transform.position).sqrMagnitude;

            // Once the cell is reached, the next target is taken from the parent.
            if (squaredDistanceFromNextGridPoint < vectorComparePrecision) {
                GetNextGridPoint();
            }
            else if (squaredDistanceFromParent > 1.2f && !this.isChasing) {
                StartCoroutine(CloseDistanceWithAlly(squaredDistanceFromParent));
            }
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.nextGridPoint, 0.2f);
    }

    /// <summary>
    /// Increases the charge animation speed for transition to leader.
    /// </summary>
    /// <param name="speedDelta">The speed delta.</param>
    public void IncreaseChargeAnimationSpeed(float speedDelta = 0.1f) {
        // Layer weight and force-field alpha rise together. With the default 0.1, ten calls take
        // both from 0 to 1.
        this.animator.SetLayerWeight(4, this.animator.GetLayerWeight(4) + speedDelta);
        this.forceFieldSprite.color += new Color(0, 0, 0, speedDelta);
    }

    /// <summary>
    /// Activates the force field barrier.
    /// </summary>
    public void ActivateForceFieldBarrier() {
        this.animator.SetLayerWeight(3, 1);
        this.forceFieldSprite.enabled = true;
    }

    /// <summary>
    /// Deactivates the speed up effects.
    /// </summary>
    public void DeactivateSpeedUpEffects() {
        this.animator.SetLayerWeight(3, 0);
        this.animator.SetLayerWeight(4, 0);
        this.animator.SetBool("isTranslucent", false);
        this.animator.Play("Opaque", 1);
    }

    /// <summary>
    /// Syncs the speed with other party members
    /// </summary>
    /// <param name="partyMovementSpeed">Speed of the party movement.</param>
    /// <param name="partyAnimatorSpeed">Party animator speed.</param>
    public void SyncSpeedWithParty(float partyMovementSpeed, float partyAnimatorSpeed) {
        this.movementSpeed = partyMovementSpeed;
        this.animator.speed = partyAnimatorSpeed;
    }

    /// <summary>
    /// Starts the spinning animation after capturing.
    /// </summary>
    public void StartSpinning() {
        this.animator.SetTrigger("isChasing");
    }

    /// <summary>
    /// Plays the defeated animation after being captured by an enemy
    /// </summary>
    public void PlayDefeatedAnimation() {
        // Unscaled time lets this animation play while Time.timeScale is 0.
        this.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        this.animator.SetTrigger("isDefeated");
    }

    /// <summary>
    /// Event that is triggered when lost to an enemy
    /// </summary>
    public override void Kill() {
        // No child means this is the tail, so the tail moves up to the parent.
        if (!this.child) {
            PartyMemberScript.tail = parent;
            parentScript.child = null;
        }
        else {
            // The child is re-linked to this follower's parent, closing the gap.
            child.GetComponent<FollowerScript>().parent = parent;
            child.GetComponent<FollowerScript>().parentScript = parentScript;
            parentScript.child = child;
        }

        // Only allies that came from a spawner are counted and returned to it.
        if (this.allySpawnerScript) {
            this.allySpawnerScript.clearSpawnFlag(this.spawnFlagsIndex);
            this.allySpawnerScript.numberOfAlliesRemaining += 1;
            this.allySpawnerScript.UpdateRemainingAlliesUI();
            // Runs after the splice, so the walk from the tail no longer reaches this follower.
            DecreasePartySpeed(0.1f, 0.015f);
            GameManagerScript.shieldAchievementValues.alliesLost += 1;

            var characterIdScript = GetComponent<CharacterIDScript>();
            if (characterIdScript != null) {
                var param = new Dictionary<string, object>();
                param["key"] = "Update.FollowerStatus.Lost";
                param["char_name"] = characterIdScript.CharacterID;

                SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", param);
            }
        }

        // The cell must be cleared before the object goes back to the pool, or the grid keeps the
        // mark.
        UnmarkPositionInGrid();
        SingletonNode<PoolingManagerScript>.Instance.DestroyPooledObject(this.gameObject);
    }

    /// <summary>
    /// Gets the next grid point destination, which is the parent's last grid point
    /// </summary>
    public override void GetNextGridPoint() {
        // lastGridPoint must be updated before the two calls below, which read both points.
        this.lastGridPoint = this.nextGridPoint;
        // The follower walks into the cell its parent just left, so it stays one cell behind.
        this.nextGridPoint = parentScript.lastGridPoint;
        SetAnimatorDirection();
        MarkPositionInGrid();
    }

    /// <summary>
    /// Sets the animator direction.
    /// </summary>
    public void SetAnimatorDirection() {
        var direction = this.nextGridPoint - this.lastGridPoint;
        // Only the dominant axis is sent. Ties, including no movement, go to y. For example, (1,
        // 0) sets xAxis 1 and yAxis 0.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
            this.animator.SetFloat(xAxisHash, direction.x);
            this.animator.SetFloat(yAxisHash, 0);
        }
        else {
            this.animator.SetFloat(xAxisHash, 0);
            this.animator.SetFloat(yAxisHash, direction.y);
        }
    }
    
    /// <summary>
    /// Changes the icon to captured ally icon.
    /// </summary>
    public void ChangeIcon() {
        this.animator.SetBool("isFollowing", true);

        var childTransform = transform.GetChild(0);
        //disable minimap animator to have minimap icon frozen as the captured ally icon
        childTransform.GetComponent<Animator>().enabled = false;
        childTransform.GetComponent<SpriteRenderer>().sprite = this.iconSprite;

        // Moves the captured ally to sorting layer 2, behind other sprites of that layer.
        this.spriteRenderer.sortingLayerID = 2;
        this.spriteRenderer.sortingOrder = -2;
    }

    /// <summary>
    /// Marks the position in grid.
    /// </summary>
    protected override void MarkPositionInGrid() {
        // The new cell is counted up and the old one down. If either cell is off the board, the
        // method returns at that point. When the new cell is off the board, the old cell keeps its
        // count.
        var x = (int)this.nextGridPoint.x - 1;
        var y = -(int)this.nextGridPoint.y - 1;

        if (x > 18 || x < 0) {
            return;
        }
        if (y > 17 || y < 0) {
            return;
        }

        GameManagerScript.grid[y, x].partyAlly += 1;

        x = (int)this.lastGridPoint.x - 1;
        y = -(int)this.lastGridPoint.y - 1;

        if (x > 18 || x < 0) {
            return;
        }
        if (y > 17 || y < 0) {
            return;
        }

        GameManagerScript.grid[y, x].partyAlly -= 1;

    }

    /// <summary>
    /// Unmarks the position in grid.
    /// </summary>
    protected override void UnmarkPositionInGrid() {
        var x = (int)this.nextGridPoint.x - 1;
        var y = -(int)this.nextGridPoint.y - 1;

        if (x > 18 || x < 0) {
            return;
        }
        if (y > 17 || y < 0) {
            return;
        }

        // Counts are set to zero rather than decremented, so the cell reads empty for party and
        // stone allies whatever else occupied it. The last grid point is not touched.
        GameManagerScript.grid[y, x].partyAlly = 0;
        GameManagerScript.grid[y, x].stoneAlly = 0;
    }
    
    /// <summary>
    /// Bases on variable invincibility state, set to invicibility sprite color after a set duration 
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ActivateInvincibilityCoroutine(float duration) {
        // The collider stays off for the whole duration, so nothing can collide with the ally.
        // WaitForSeconds uses scaled time, so a pause lengthens it.
        this.collider2D.enabled = false;
        this.isTempInvincAfterAdditionToPartyActive = true;
        
        SetSeeThrough();

        yield return new WaitForSeconds(duration);

        this.collider2D.enabled = true;
        this.isTempInvincAfterAdditionToPartyActive = false;

        // Stays see-through if party-wide invincibility is still running, so that effect's look is
        // not cancelled.
        if (!PartyMemberScript.isPartyInvincible) {
            SetOpaque();
        }
    }

    /// <summary>
    /// Decrease speed of each ally in the chain
    /// </summary>
    /// <param name="speedDelta">speed decreased each time an ally gets a KO</param>
    /// <param name="animatorSpeedDelta">animator speed decreased each time an ally gets a KO</param>
    private void DecreasePartySpeed(float speedDelta = 0.5f, float animatorSpeedDelta = 0.075f) {
        // Requires a tail. The walk goes from the tail through parentScript until a member whose
        // exact type is not FollowerScript. That member is treated as the leader.
        var currentAllyScript = PartyMemberScript.tail.GetComponent<PartyMemberScript>();
        while (currentAllyScript.GetType().Equals(typeof(FollowerScript))) {
            FollowerScript currentFollowerScript = (FollowerScript)currentAllyScript;
            currentAllyScript.IncreaseAnimatorSpeed(-animatorSpeedDelta);
            currentAllyScript.movementSpeed -= speedDelta;
            currentAllyScript = currentFollowerScript.parentScript;
        }

        //LeaderScript
        currentAllyScript.IncreaseAnimatorSpeed(-animatorSpeedDelta);
        currentAllyScript.movementSpeed -= speedDelta;
        
    }

    /// <summary>
    /// Increases speed to catch up with the ally in front of it after a defeat KO enemy
    /// </summary>
    private IEnumerator CloseDistanceWithAlly(float squaredDistanceFromParent) {
        this.isChasing = true;
        movementSpeed += catchupSpeed;
        // Stops at a squared gap of 1.01, below the 1.2 that started it. The gap between the two
        // keeps the chase from restarting at once.
        while (((Vector2)this.transform.position - (Vector2)parent.transform.position).sqrMagnitude > 1.01f) {
            yield return null;
        }
        movementSpeed -= catchupSpeed;
        this.isChasing = false;
    }
    #endregion
}
