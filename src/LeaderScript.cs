/*
 * Drives the head of a party that moves across a unit grid. Update steps toward nextGridPoint; on
 * arrival it takes the direction queued by the latest swipe, computes the next point and marks
 * that point in GameManagerScript.grid. Trigger contacts do several jobs: they collect allies onto
 * the tail, end the run on obstacles and enemies unless an auto-equipped potion or bomb absorbs
 * the hit, speed the party up at charge points and decide what happens at the boss. The party is a
 * chain from tail back to this leader through each FollowerScript's parentScript, and most
 * party-wide effects walk that chain, so tail must be set in Start before any of them run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderScript : PartyMemberScript
{
    /// <summary>
    /// The numeric values matter: GetNextGridPoint sends (int)currentDirection to the animator's
    /// Direction parameter (UP 0, DOWN 1, LEFT 2, RIGHT 3).
    /// </summary>
    protected enum Direction { UP, DOWN, LEFT, RIGHT };
    [SerializeField]
    protected Transform effect;
    protected Transform transform;

    // Next direction is determined by swiping action
    [SerializeField]
    protected Direction currentDirection, nextDirection;
    protected Camera camera;
    protected CameraFollowScript cameraScript;
    protected AllySpawnerScript allySpawnerScript;
    [SerializeField]
    protected CGAnimCharacterSwitcher cgAnimCharacterSwitcher;
    protected int directionHash, cameraWidth;
    [SerializeField]
    protected BombScript automaticBombScript;
    [SerializeField]
    protected PotionScript automaticPotionScript;
    [SerializeField]
    private float bombSpawnProbability, potionSpawnProbability;
    /// <summary>
    /// Each auto item can save the run at most once, because these flags are set when the item is
    /// used and never cleared in this class.
    /// </summary>
    protected bool hasUsedAutoPotion, hasUsedAutoBomb;
    /// <summary>
    /// Squared screen dots per inch, used to turn squared pixel distances into squared inches for
    /// the swipe threshold.
    /// </summary>
    protected float dpiSquared;
    /// <summary>
    /// isSwiping is true from a touch's Began phase until its Ended phase.
    /// </summary>
    protected bool isSwiping, hasSwitchedDirection;
    protected Vector2 touchStartPoint, currentTouchPoint;
    public SpriteRenderer forceFieldSprite;

    protected static float potionInvincibilityTime = 5.0f;
    /// <summary>
    /// A swipe counts only after the finger has moved more than 0.25 inch from touchStartPoint,
    /// compared in squared inches.
    /// </summary>
    protected static float touchBoundaryRadiusSquared = 0.0625f; // For mobile. 0.25^2

    /// <summary>
    /// Set only when the last charge point is reached; it decides whether touching the boss defeats
    /// it or bounces the leader.
    /// </summary>
    protected bool canDefeatBoss;
    /// <summary>
    /// Set by ReflectDirection and cleared by GetNextGridPoint, so swipes are ignored until the
    /// next grid point is reached.
    /// </summary>
    private bool cannotSwitchDirection;

    protected override void Awake()
    {
        base.Awake();
        transform = GetComponent<Transform>();
        directionHash = Animator.StringToHash("Direction");
        // Seeds nextGridPoint with the spawn position. The GetNextGridPoint call in Start then
        // copies it into lastGridPoint and moves it one unit in currentDirection.
        nextGridPoint = new Vector2(transform.position.x, transform.position.y);

        // Falls back to 160 dpi in the editor or when the reported value is implausible (zero,
        // negative or above 1000), which gives dpiSquared 25600. At 160 dpi the 0.25 inch
        // threshold equals 40 pixels.
        if (Application.isEditor || Screen.dpi <= 0 || Screen.dpi > 1000)
        {
            dpiSquared = 160.0f * 160.0f; // 5.46" ; Approximation for iPhone 5S
        }
        else
        {
            dpiSquared = Screen.dpi * Screen.dpi;

        }
    }

    // Add all possible allies back to the tail
    protected void AddAllAlliesToTail()
    {
        // Begin with one before the last index to avoid adding the initial ally twice
        for (int i = allySpawnerScript.generalAllies.Length - 2; i >= 0; i--)
        {
            // With five entries in generalAllies, i runs 3, 2, 1, 0, so four followers are pulled
            // from the pool and appended in reverse array order.
            GameObject instantiated = SingletonNode<PoolingManagerScript>.Instance
                .InstantiatePooledObject(allySpawnerScript.generalAllies[i].name, 
                                         PoolingManagerScript.ObjectType.FOLLOWER_OBJECT, 
                                         Vector3.zero);
            AddFollowerToTail(instantiated.transform);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Example: 0.3 and 0.6 sum to 0.9, so both are replaced with 0.5. The values are then
        // pushed into the static ItemSpawnerScript fields.
        if (!Mathf.Approximately(bombSpawnProbability + potionSpawnProbability, 1.0f))
        {
            Debug.Log("Item spawn probabilities not normalized");
            bombSpawnProbability = 0.5f;
            potionSpawnProbability = 0.5f;
        }
        ItemSpawnerScript.bombSpawnProbability = this.bombSpawnProbability;
        ItemSpawnerScript.potionSpawnProbability = this.potionSpawnProbability;
        
        DisableInvincibility();
        // Needs an object tagged MainCamera that carries a Camera and a CameraFollowScript; input
        // handling, gizmos and game-over all use them.
        camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        cameraScript = camera.GetComponent<CameraFollowScript>();
        
        allySpawnerScript = GetComponent<AllySpawnerScript>();
        CharacterAssetManager.CharacterNameEnum notChangingChar =
            SingletonNode<UserStatusManager>.Instance.GetMainCharacter();

        // Loads the selected main character's walk and defeat animations from the cache into the
        // switcher's numbered slots.
        cgAnimCharacterSwitcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN,
            0, notChangingChar);
        cgAnimCharacterSwitcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_UP,
            1, notChangingChar);
		cgAnimCharacterSwitcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_LEFT,
			3, notChangingChar);
		cgAnimCharacterSwitcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_RIGHT,
			2, notChangingChar);
        cgAnimCharacterSwitcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.DEFEATED,
			10, notChangingChar);

        // The leader starts as its own tail, so AddFollowerToTail attaches the first follower
        // directly behind it, and the tail-to-leader walks end at once while no followers exist.
        tail = this.transform;

        // Advances nextGridPoint one unit from the spawn position and marks it in the grid, which
        // starts movement.
        GetNextGridPoint();
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read before the pause check so that swipes still register while the game is
        // paused for a boss summon; ProcessInput applies its own pause rule.
        ProcessInput();
        if (GameManagerScript.isGamePaused)  // Also checked in ProcessInput() 
            return;

        MoveToNextGridPoint();
        // Arrival is a squared-distance test against vectorComparePrecision. Only then is the
        // queued direction adopted and the next point computed, so a swipe made mid-step takes
        // effect at the next grid point.
        if (((Vector2)transform.position - nextGridPoint).sqrMagnitude < vectorComparePrecision)
        {
            currentDirection = nextDirection;
            GetNextGridPoint();
            // Clears the flag that ProcessInput sets on a vertical turn.
            hasSwitchedDirection = false;
        }
    }

    /// <summary>
    /// In the editor, blue marks the next grid point. In play mode the gizmos also show the swipe
    /// start (black), the current touch (red) and the line between them (magenta), converted from
    /// screen to world space.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(nextGridPoint, 0.2f);

        if (Application.isPlaying)
        {
            // camera is only assigned in Start, so this guards gizmo drawing before then.
            if (camera)
            {
                Vector2 touchStartWorldPoint = camera.ScreenToWorldPoint(touchStartPoint), 
                        currentTouchWorldPoint = camera.ScreenToWorldPoint(currentTouchPoint);
                Gizmos.color = Color.black;
                Gizmos.DrawWireSphere(touchStartWorldPoint, 0.2f);

                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(touchStartWorldPoint, currentTouchWorldPoint);

                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(currentTouchWorldPoint, 0.2f);
            }
        }
    }

    /// <summary>
    /// Only the first branch whose tag matches runs.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ally"))
        {
            // If the ally prefab is still the child of something
            if (other.transform == child)
                return;

            FollowerScript followerScript = other.GetComponent<FollowerScript>();
            // Only loose allies are collected; an ally already in a party has isFollowing set.
            if (followerScript && !followerScript.isFollowing)
            {
                AddFollowerToTail(other.transform);

                // The remaining count drops before the speed boost and the end-of-stage check.
                // Speed example: at 4.2 the ally boost applies and gives 4.3; from 4.25 upward,
                // collecting allies no longer speeds the party.
                allySpawnerScript.numberOfAlliesRemaining--;
                allySpawnerScript.UpdateRemainingAlliesUI();
                
                // Increase speed upon collection of ally
                if(movementSpeed < 4.25f)
                    IncreasePartySpeed(speedDelta: 0.1f, animatorSpeedDelta: 0.015f);

                // When the last ally is collected, either the boss spawns (item spawning stops and
                // force-field barriers appear) or the stage clears directly. Otherwise another
                // ally spawn is scheduled.
                if (allySpawnerScript.numberOfAlliesRemaining == 0)
                {
                    if (GamePlay.CurrentGameManager.isBossSpawnable)
                    {
                        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_GET_FRIEND,
                            0.0f, false,
                            1.0f, 1.0f, SoundClipData.ClipType.SE);

                        ItemSpawnerScript.isSpawning = false;

                        GamePlay.CurrentGameManager.SpawnBoss();
                        ActivateForceFieldBarriersAnimation();
                    }
                    else
                    {
                        StartCoroutine(GamePlay.CurrentGameManager.ClearGame());
                        cameraScript.DisplayMissionClear();
                    }
                }
                else
                {
                    SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_GET_FRIEND,
                        0.0f, false,
                        1.0f, 1.0f, SoundClipData.ClipType.SE);

                    allySpawnerScript.SpawnAllyAfterSeconds();
                }
            }
        }
        else if (other.CompareTag("Obstacle"))
        {
            // The potion saves the run once, and only when it is auto-equipped, the stock is not
            // zero and the obstacle is on layer 10. Any other obstacle hit ends the game.
            if (!hasUsedAutoPotion &&
                SingletonNode<UserStatusManager>.Instance.IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum.POTION) &&
                (SingletonNode<UserStatusManager>.Instance.GetCurrentPotion() != 0) &&
                (other.gameObject.layer == 10)) // DEFAULT_ARENA
            {
                automaticPotionScript.gameObject.SetActive(true);
                automaticPotionScript.ActivateItemEffect(this);
                automaticPotionScript.transform.parent = GamePlay.CurrentGameManager.transform;

				hasUsedAutoPotion = true;
                GameManagerScript.shieldAchievementValues.itemsUsed++;
                // Spends one potion from the player's inventory and tells the stage UI which auto
                // item was consumed.
                SingletonNode<UserStatusManager>.Instance.AdjustUserItem(ShopItemListAsset.ItemIDEnum.POTION, -1);

                // Update item information UI
                var messageBox = new Dictionary<string, object>();
                messageBox["key"] = "Update.Potion.Auto.Used";
				SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", messageBox);
			}
            else
            {
                // Disabling the collider stops further trigger events, so later contacts don't
                // restart the defeat sequence.
                collider2D.enabled = false;
                StartCoroutine(GamePlay.CurrentGameManager.EndGame());
                cameraScript.DisplayGameOver();
                PlayPartyDefeatedAnimation();
            }
            // The wall-hit sound plays whether or not the potion absorbed the hit.
            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL,
                0.0f, false, 
                1.0f, 1.0f, SoundClipData.ClipType.SE);
        }
        else if (other.CompareTag("Enemy"))
        {
            // Follows the same once-per-run rule as the potion, but for the bomb and without a
            // layer condition.
            if (!hasUsedAutoBomb &&
                SingletonNode<UserStatusManager>.Instance.IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum.BOM) &&
                (SingletonNode<UserStatusManager>.Instance.GetCurrentBom() != 0))
            {
				automaticBombScript.gameObject.SetActive(true);
				automaticBombScript.ActivateItemEffect(this);
                automaticBombScript.transform.parent = GamePlay.CurrentGameManager.transform;

				hasUsedAutoBomb = true;
                GameManagerScript.shieldAchievementValues.itemsUsed++;
                SingletonNode<UserStatusManager>.Instance.AdjustUserItem(ShopItemListAsset.ItemIDEnum.BOM, -1);

                // Update item information UI
                var messageBox = new Dictionary<string, object>();
                messageBox["key"] = "Update.Bom.Auto.Used";
                SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", messageBox);
			}
            else
            {
                collider2D.enabled = false;
                StartCoroutine(GamePlay.CurrentGameManager.EndGame());
                cameraScript.DisplayGameOver();
                PlayPartyDefeatedAnimation();
            }

            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL,
                0.0f, false, 
                1.0f, 1.0f, SoundClipData.ClipType.SE);
        }
        else if (other.CompareTag("Boss"))
        {
            // Until the last charge point has been reached, touching the boss bounces the leader
            // back instead of defeating it.
            if (canDefeatBoss)
            {
                DeactivateSpeedUpEffects();
                // Speed-up visuals are cleared first, and DespawnBoss receives DisplayMissionClear
                // as a callback.
                StartCoroutine(GamePlay.CurrentGameManager.DespawnBoss(cameraScript.DisplayMissionClear));
            }
            else
            {
                ReflectDirection();
            }
        }
        else if (other.CompareTag("ChargePoint"))
        {
            ChargePointScript chargePointScript = other.GetComponent<ChargePointScript>();
            // Activating advances the charge-point chain. A null nextChargePointScript afterwards
            // means this was the last point, which unlocks defeating the boss.
            chargePointScript.ActivateNextChargePoint();

            if (chargePointScript.nextChargePointScript == null)
            {
                canDefeatBoss = true;
            }

            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_PLAYER_SPEEDUP,
                0.0f, false,
                1.0f, 1.0f, SoundClipData.ClipType.SE);
            GamePlay.CurrentGameManager.IncreaseFootstepsPitch(0.025f);

            // Each charge point adds 0.25 speed and 0.03 animator speed to every member unless the
            // leader is already at 6.5 or more. It also raises the force-field charge visuals.
            IncreasePartySpeed(speedDelta: 0.25f, animatorSpeedDelta: 0.03f);
            IncreasePartySpeedAnimation();
        }
    }

    /// <summary>
    /// Saves the old target in lastGridPoint and steps nextGridPoint one unit in currentDirection;
    /// world y grows upward, so DOWN subtracts. It also lifts the boss-bounce input lock, updates
    /// the animator's Direction and records the new cell in the grid.
    /// </summary>
    public override void GetNextGridPoint()
    {
        cannotSwitchDirection = false;
        lastGridPoint = nextGridPoint;

        switch (currentDirection)
        {
            case Direction.UP:
                nextGridPoint += Vector2.up;
                break;
            case Direction.DOWN:
                nextGridPoint -= Vector2.up;
                break;
            case Direction.LEFT:
                nextGridPoint -= Vector2.right;
                break;
            case Direction.RIGHT:
                nextGridPoint += Vector2.right;
                break;
            default:
                break;
        }

        animator.SetInteger(directionHash, (int)currentDirection);

        MarkPositionInGrid();
    }

    /// <summary>
    /// Maps world points to grid indices: x 1..19 becomes column 0..18 and y -1..-18 becomes row
    /// 0..17. Example: nextGridPoint (3, -5) gives arrX 2 and arrY 4, so grid[4, 2].leader becomes
    /// 1 and the cell for lastGridPoint is set back to 0. If the next point lies outside the grid,
    /// the method returns before either write.
    /// </summary>
    protected override void MarkPositionInGrid()
    {
        int arrX = (int)nextGridPoint.x - 1;    // 1 <= nextGridPoint.x <= 19
        int arrY = -(int)nextGridPoint.y - 1;   // 1 <= -nextGridPoint.y <= 18

        if (arrX > 18 || arrX < 0)
            return;

        if (arrY > 17 || arrY < 0)
            return;

        GameManagerScript.grid[arrY, arrX].leader = 1;

        arrX = (int)lastGridPoint.x - 1;
        arrY = -(int)lastGridPoint.y - 1;
        GameManagerScript.grid[arrY, arrX].leader = 0;
    }

    /// <summary>
    /// Makes the whole party see-through and ignores collisions between layers 0 and 10, waits
    /// potionInvincibilityTime (5 s), then restores both. It walks the party from tail to leader
    /// via parentScript, casting every non-leader member to FollowerScript.
    /// </summary>
    protected override IEnumerator ActivateInvincibilityCoroutine(float duration)
    {
        if (!tail)
        {
            Debug.Log("No tail found in the party.");
            yield return null;
        }
        SetSeeThrough();

        // Physics2D.IgnoreLayerCollision applies to every object on these layers, not just the
        // party, until the matching call below.
        Physics2D.IgnoreLayerCollision(0, 10, true); // DEFAULT_ARENA, ENEMY_BULLET
        isPartyInvincible = true;

        PartyMemberScript partyMemberScript = tail.GetComponent<PartyMemberScript>();

        while (partyMemberScript.GetInstanceID() != GetInstanceID())
        {
            FollowerScript followerScript = (FollowerScript)partyMemberScript;
            partyMemberScript.SetSeeThrough();
            partyMemberScript = followerScript.parentScript;
        }

        yield return new WaitForSeconds(potionInvincibilityTime);

        SetOpaque();

        Physics2D.IgnoreLayerCollision(0, 10, false); // DEFAULT_ARENA, ENEMY_BULLET
        isPartyInvincible = false;

        if (!tail)
        {
            Debug.Log("No tail found in the party.");
            yield return null;
        }

        partyMemberScript = tail.GetComponent<PartyMemberScript>();

        while (partyMemberScript.GetInstanceID() != GetInstanceID())
        {
            FollowerScript followerScript = (FollowerScript)partyMemberScript;
            // Followers still in their post-join invincibility are left see-through.
            if (!followerScript.isTempInvincAfterAdditionToPartyActive)
            {
                partyMemberScript.SetOpaque();
            }
            partyMemberScript = followerScript.parentScript;
        }
    }

    /// <summary>
    /// Appends a follower behind the current tail. It plays a pooled join effect at the follower's
    /// position, clears its old grid mark, gives it 1.5 s of invincibility and places it one step
    /// behind the tail. Example: a tail with lastGridPoint (4,-2) and nextGridPoint (5,-2) gives
    /// deltaVector (-1,0), so the follower targets (4,-2), remembers (3,-2) and is moved one unit
    /// left of the tail. The links and tail are updated last, so the next call attaches behind this
    /// follower.
    /// </summary>
    protected void AddFollowerToTail(Transform follower)
    {
        GameObject effectInstance = SingletonNode<PoolingManagerScript>.Instance
            .InstantiatePooledObject(effect.name,
                                     PoolingManagerScript.ObjectType.EFFECT_OBJECT,
                                     follower.position);

        PartyMemberScript followerScript = follower.GetComponent<PartyMemberScript>();
        PartyMemberScript tailScript = tail.GetComponent<PartyMemberScript>();
        FollowerScript newFollowerScript = follower.GetComponent<FollowerScript>();
        // The unmark must run before the follower's grid points are overwritten and the mark
        // after, so the old cell is cleared and the new one set.
        newFollowerScript.SendMessage("UnmarkPositionInGrid");
        newFollowerScript.ActivateInvincibility(duration: 1.5f);
		newFollowerScript.ChangeIcon();

		followerScript.nextGridPoint = tailScript.lastGridPoint;

        Vector2 deltaVector = (tailScript.lastGridPoint - tailScript.nextGridPoint); 
        followerScript.lastGridPoint = tailScript.lastGridPoint + deltaVector;

        follower.transform.position = (Vector2)tail.transform.position + deltaVector;

        // Set the new follower as the parent of the sprite
        newFollowerScript.parent = tail;
        newFollowerScript.parentScript = tailScript;
        newFollowerScript.isFollowing = true;

        newFollowerScript.SendMessage("MarkPositionInGrid");
        newFollowerScript.SetAnimatorDirection();

        // The follower adopts the party's current movement and animator speed so it keeps pace.
        newFollowerScript.SyncSpeedWithParty(movementSpeed, animator.speed);

        // Set the new follower as the child of the tail
        tailScript.child = follower;

        // Set the new sprite as the tail, so the next new sprite is set as the tail's child, and so on...
        tail = follower;

        CharacterIDScript characterIDScript = newFollowerScript.GetComponent<CharacterIDScript>();
        // Only followers carrying a CharacterIDScript report their character to the stage UI.
        if (characterIDScript != null)
        {
            var messageBox = new Dictionary<string, object>();
            messageBox["key"] = "Update.FollowerStatus.Get";
            messageBox["char_name"] = characterIDScript.CharacterID;
			SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", messageBox);
        }
    }

    /// <summary>
    /// Reads only the first touch. A Began phase records the start point, and each Moved event
    /// checks whether the finger has gone more than 0.25 inch from it. If so, the swipe is
    /// converted to world space and its angle taken to queue a direction. Accepting a direction
    /// moves touchStartPoint to the current position, so another turn needs another 0.25 inch.
    /// Ended resets the swipe, and other phases change nothing.
    /// </summary>
    protected void ProcessInput()
    {
        if (cannotSwitchDirection) // Cannot switch direction when bounced off the boss
            return;

        // While the game is paused, input is accepted only during a boss summon.
        if (GameManagerScript.isGamePaused)
        {
            if (!BossScript.isBossBeingSummoned)
                return;
        }

        if(Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            currentTouchPoint = touch.position;

            // A touch already in progress when no swipe is active is ignored until a new touch
            // begins.
            if (!isSwiping)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    isSwiping = true;
                    touchStartPoint = touch.position;
                    return;
                }
                else
                {
                    return;
                }
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                // Calculates in inches
                Vector2 delta = touch.position - touchStartPoint;
                // Example at 160 dpi: a 50 pixel drag gives 2500 / 25600 ≈ 0.098, which is above
                // 0.0625 and counts. A 40 pixel drag gives exactly 0.0625 and does not.
                if ((delta.sqrMagnitude / dpiSquared) > touchBoundaryRadiusSquared)
                {
                    Vector2 direction = camera.ScreenToWorldPoint(touch.position) - 
                        camera.ScreenToWorldPoint(touchStartPoint);
                    // Atan2 gives -180..180 degrees, and negatives are shifted into 0..360. For
                    // example, a straight downward swipe gives -90, which becomes 270.
                    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

                    if (angle < 0)
                        angle += 360;

                    // The sectors are: 315 through 45 inclusive is right, 225 up to 315 is down,
                    // 135 up to 225 is left, and above 45 up to 135 is up. Repeating the current
                    // direction is ignored unless a boss is being summoned.
                    if (!GameManagerScript.isControlSchemeReversed)
                    {
                        // Image of normal (not mirrored) lowercase pi
                        //
                        //                 Degrees
                        //
                        //               \   |  /
                        //           135  \ -|- / 45
                        //                 \Y|X/
                        //             180----|----360
                        //                 /X|Y\
                        //           225  / -|- \ 315
                        //               /   |   \
                        //                  270

                        // 45 degrees included in up or right directions
                        // X : Going right
                        if (angle >= 315 || angle <= 45) // right side
                        {
                            if (currentDirection != Direction.RIGHT || BossScript.isBossBeingSummoned)
                            {
                                nextDirection = Direction.RIGHT;
                                // The arrow index equals the Direction enum value of the queued
                                // direction.
                                cameraScript.DisplayDirectionArrow(3);

                                touchStartPoint = touch.position;
                            }
                        }
                        // Y : Going down
                        else if (angle >= 225) // bottom side
                        {
                            if (currentDirection != Direction.DOWN || BossScript.isBossBeingSummoned)
                            {
                                nextDirection = Direction.DOWN;
                                cameraScript.DisplayDirectionArrow(1);
                                touchStartPoint = touch.position;
                                hasSwitchedDirection = true;
                            }
                        }
                        // X : Going left
                        else if (angle >= 135) // left side
                        {
                            if (currentDirection != Direction.LEFT || BossScript.isBossBeingSummoned)
                            {
                                nextDirection = Direction.LEFT;
                                cameraScript.DisplayDirectionArrow(2);
                                touchStartPoint = touch.position;
                            }
                        }
                        // Y : Going up
                        else if (angle > 45) // top side
                        {
                            if (currentDirection != Direction.UP || BossScript.isBossBeingSummoned)
                            {
                                nextDirection = Direction.UP;
                                cameraScript.DisplayDirectionArrow(0);
                                touchStartPoint = touch.position;
                                hasSwitchedDirection = true;
                            }
                        }
                        else
                        {
                            Debug.Log("Direction angle of " + angle + " is not valid.");
                        }
                    }
                    else
                    {
                        // Image of normal (not mirrored) lowercase pi
                        //
                        //                 Degrees
                        //
                        //               \   |  /
                        //           135  \ -|- / 45
                        //                 \X|X/
                        //             180----|----360
                        //                 /X|X\
                        //           225  / -|- \ 315
                        //               /   |   \
                        //                  270

                        // 45 degrees included in up or right directions
                        // X : Going left
                        if (angle >= 315 || angle <= 45) // right side
                        {
                            // The reversed scheme uses the same angle sectors but swaps opposites:
                            // a right swipe queues LEFT, down queues UP, left queues RIGHT and up
                            // queues DOWN.
                            if (currentDirection != Direction.LEFT || BossScript.isBossBeingSummoned)
                            {
                                nextDirection = Direction.LEFT;
                                cameraScript.DisplayDirectionArrow(2);
                                touchStartPoint = touch.position;
                            }
                        }
                        // Y : Going up
                        else if (angle >= 225) // bottom side
                        {
                            if (currentDirection != Direction.UP || BossScript.isBossBeingSummoned)
                            {

                                nextDirection = Direction.UP;
                                cameraScript.DisplayDirectionArrow(0);
                                touchStartPoint = touch.position;
                                hasSwitchedDirection = true;
                            }
                        }
                        // X : Going right
                        else if (angle >= 135) // left side
                        {
                            if (currentDirection != Direction.RIGHT || BossScript.isBossBeingSummoned)
                            {

                                nextDirection = Direction.RIGHT;
                                cameraScript.DisplayDirectionArrow(3);
                                touchStartPoint = touch.position;
                            }
                        }
                        // Y : Going down
                        else if (angle > 45) // top side
                        {
                            if (currentDirection != Direction.DOWN || BossScript.isBossBeingSummoned)
                            {
                                nextDirection = Direction.DOWN;
                                cameraScript.DisplayDirectionArrow(1);
                                touchStartPoint = touch.position;
                                hasSwitchedDirection = true;
                            }
                        }
                        else
                        {
                            Debug.Log("Direction angle of " + angle + " is not valid.");
                        }
                    }
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // Lifting the finger ends the swipe, so a new Began phase is needed before the
                // next turn.
                isSwiping = false;
            }
        }
    }

    /// <summary>
    /// Adds speedDelta to movementSpeed and animatorSpeedDelta to animator speed for the leader and
    /// each follower, walking from tail to leader. The cap is checked only on the leader before
    /// adding, so from 6.4 a 0.25 boost reaches 6.65, and at 6.5 or above nothing changes.
    /// </summary>
    protected void IncreasePartySpeed(float speedDelta = 0.5f, float animatorSpeedDelta = 0.075f)
    {
        if (movementSpeed >= 6.5f)
        {
            return;
        }

        movementSpeed += speedDelta;
        IncreaseAnimatorSpeed(animatorSpeedDelta);

        PartyMemberScript partyMemberScript = tail.GetComponent<PartyMemberScript>();

        // Increase the speed of all party members
        while (partyMemberScript.GetInstanceID() != GetInstanceID())
        {
            FollowerScript followerScript = (FollowerScript)partyMemberScript;
            
            partyMemberScript.IncreaseAnimatorSpeed(animatorSpeedDelta);
            partyMemberScript.movementSpeed += speedDelta;

            partyMemberScript = followerScript.parentScript;
        }
    }

    /// <summary>
    /// Raises the charge layer weight and the force-field alpha by a shrinking amount, leader
    /// first, then along the child chain. Only members below 0.75 alpha are raised, and each raised
    /// member divides the next amount by 1.5: 24/255 ≈ 0.094, then 16/255 ≈ 0.063, then about
    /// 0.042.
    /// </summary>
    protected void IncreasePartySpeedAnimation()
    {
        float baseSpeed = 24.0f; // Hyper mode speed
        float dividingFactor = 1.5f; // Each additional follower has a 67% of the base speed, which is 24

        // Increase the charge speed of the leader
        if (forceFieldSprite.color.a < 0.75f)
        {
            IncreaseChargeAnimationSpeed(baseSpeed / 255.0f);
            baseSpeed /= dividingFactor;
        }

        // This walk runs from the leader forward through child links, unlike the tail-to-leader
        // walks elsewhere, and stops after the member whose child is null.
        Transform followerTransform = child;

        // Increase the speed of all party members
        while (followerTransform != null)
        {
            FollowerScript followerScript = followerTransform.GetComponent<FollowerScript>();
            
            // Do not increase the speed of the follower if it is already at max speed
            if (followerScript.forceFieldSprite.color.a < 0.75f)
            {
                followerScript.IncreaseChargeAnimationSpeed(baseSpeed / 255.0f);
                baseSpeed /= dividingFactor;
            }

            followerTransform = followerScript.child;
        }
    }

    protected void IncreaseChargeAnimationSpeed(float speedDelta = 0.1f)
    {
        // Animator layer 3 weight and the force field's alpha rise by the same delta, so the alpha
        // tracks charge progress.
        animator.SetLayerWeight(3, animator.GetLayerWeight(3) + speedDelta);
        forceFieldSprite.color += new Color(0.0f, 0.0f, 0.0f, speedDelta);
    }

    protected void ActivateForceFieldBarriersAnimation()
    {
        // Turns animator layer 2 fully on for the leader, then asks each follower, from tail to
        // leader, to show its barrier.
        animator.SetLayerWeight(2, 1.0f);

        PartyMemberScript partyMemberScript = tail.GetComponent<PartyMemberScript>();

        // Activate force field barrier animation and sprite for each party member
        while (partyMemberScript.GetInstanceID() != GetInstanceID())
        {
            FollowerScript followerScript = (FollowerScript)partyMemberScript;
            followerScript.ActivateForceFieldBarrier();

            partyMemberScript = followerScript.parentScript;
        }
    }

    // Remove all visual effects of speed up
    protected void DeactivateSpeedUpEffects()
    {
        // Zeroes the barrier layer (2) and the charge layer (3) and forces layer 1 to its Opaque
        // state, then does the same for each follower.
        animator.SetLayerWeight(2, 0.0f);
        animator.SetLayerWeight(3, 0.0f);

        animator.SetBool("isTranslucent", false);
        animator.Play("Opaque", 1);

        PartyMemberScript partyMemberScript = tail.GetComponent<PartyMemberScript>();

        // Deactivate speed up effects for each party member
        while (partyMemberScript.GetInstanceID() != GetInstanceID())
        {
            FollowerScript followerScript = (FollowerScript)partyMemberScript;
            followerScript.DeactivateSpeedUpEffects();

            partyMemberScript = followerScript.parentScript;
        }
    }

    /// <summary>
    /// Bounces off the boss by reversing both the current and the queued direction and moving
    /// nextGridPoint one unit back, so the leader returns to the point it left. Example: moving UP
    /// toward (5,-3) from (5,-4), nextGridPoint becomes (5,-4). Input stays locked until
    /// GetNextGridPoint runs on arrival, and lastGridPoint and the grid marks are not changed here.
    /// </summary>
    protected virtual void ReflectDirection()
    {
        cannotSwitchDirection = true;
        GamePlay.CurrentGameManager.bossScript.PlayBarrierAnimation();

        switch (currentDirection)
        {
            case Direction.UP:
                currentDirection = nextDirection = Direction.DOWN;
                nextGridPoint -= Vector2.up;
                break;
            case Direction.DOWN:
                currentDirection = nextDirection = Direction.UP;
                nextGridPoint += Vector2.up;
                break;
            case Direction.LEFT:
                currentDirection = nextDirection = Direction.RIGHT;
                nextGridPoint += Vector2.right;
                break;
            case Direction.RIGHT:
                currentDirection = nextDirection = Direction.LEFT;
                nextGridPoint -= Vector2.right;
                break;
            default:
                break;
        }
    }

    protected void DisableInvincibility()
    {
        // Re-enables collisions between layers 0 and 10 only if the party flag is set; otherwise
        // nothing changes.
        if (isPartyInvincible)
        {
            Physics2D.IgnoreLayerCollision(0, 10, false); // DEFAULT_ARENA, ENEMY_BULLET
            isPartyInvincible = false;
        }
    }

    protected void PlayPartyDefeatedAnimation()
    {
        // Clears speed-up visuals, shakes the camera and triggers the leader's defeat animation,
        // then each follower's, walking from tail to leader.
        DeactivateSpeedUpEffects();

        StartCoroutine(cameraScript.ShakeCameraCoroutine());

        // To ensure the back animations of the jellos play in slow motion
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        // Play the other defeated animations
        animator.SetTrigger("isDefeated");

        PartyMemberScript partyMemberScript = tail.GetComponent<PartyMemberScript>();
        while (partyMemberScript.GetInstanceID() != GetInstanceID())
        {
            FollowerScript followerScript = (FollowerScript)partyMemberScript;
            followerScript.PlayDefeatedAnimation();

            partyMemberScript = followerScript.parentScript;
        }
    }
}
