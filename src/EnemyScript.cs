/*
 * Moves a pooled enemy one tile at a time over the tiled map. It picks each new heading with a
 * strategy chosen in Start and records its tile in the shared GameManagerScript.grid. Update moves
 * toward nextGridPoint; on arrival it asks the strategy for a direction, then calls
 * GetNextGridPoint. World coordinates map to grid indices as column x-1 and row -y-1, so position
 * (5, -3) is grid[2, 4]. Touching a following ally kills both and spins the party, and Kill
 * unregisters the enemy from its spawner, grid and count before returning it to the pool.
 */
using UnityEngine;
using System.Collections;

public class EnemyScript : LeaderScript
{
    /// <summary>
    /// Random picks a fresh direction at every tile. Persistant keeps its heading until the bounds
    /// or a blocked tile force a random turn. PersistantRandom keeps its heading for a random
    /// number of tiles, then turns at random.
    /// </summary>
    public enum MovementPattern
    {
        Random,
        PersistantRandom,
        Persistant
    }

    public MovementPattern movementPattern;
    /// <summary>
    /// Bounds for the tile count that PersistantRandom walks before turning.
    /// </summary>
    public int minPRMovementDistance;
    public int maxPRMovementDistance;

    [HideInInspector]
    public EnemySpawnerScript enemySpawnerScript;

    private delegate void EnemyMovementPattern();

    private EnemyMovementPattern myEnemyMovementPattern;
    /// <summary>
    /// Tiles left before PersistantRandom turns; it is decremented once per tile reached.
    /// </summary>
    private int persistantRandomMovementGridCount;

    // Tiled map bounds
    private float minGridX = 1f;
    /// <summary>
    /// Rows run downward as y falls, so minGridY -1 is the top row and maxGridY -18 the bottom; x
    /// runs from 1 to 19. These are compared by exact equality, so nextGridPoint must hold whole
    /// numbers.
    /// </summary>
    private float minGridY = -1f;
    private float maxGridX = 19f;
    private float maxGridY = -18f;

    // Use this for initialization
    void Start()
    {
        // Reduced my half so that enemies move at partyspeed / 2;
        movementSpeed /= 2;

        // Start runs once per instance, so the halving above is not repeated when the pool
        // re-enables the enemy, and the strategy chosen here stays for the object's lifetime.
        switch (movementPattern)
        {
            case MovementPattern.Random:
                myEnemyMovementPattern = SelectDirectionRandom;
                break;
            case MovementPattern.PersistantRandom:
                myEnemyMovementPattern = SelectDirectionPersistantRandom;
                // Random.Range with ints excludes the upper bound: min 2 and max 5 give 2, 3 or 4
                // tiles.
                persistantRandomMovementGridCount = Random.Range(minPRMovementDistance, maxPRMovementDistance);
                break;
            case MovementPattern.Persistant:
                myEnemyMovementPattern = SelectDirectionPersistant;
                break;
        }


    }
    
    void OnEnable(){
        
        // When the enemy is enabled before the grid exists, no tile is marked. Otherwise the enemy
        // sets its target to its spawn position, marks that tile and picks a first direction.
        if(GameManagerScript.grid != null){

            nextGridPoint = new Vector2(transform.position.x, transform.position.y);
            
            int gridX = (int)(transform.position.x)-1;
            int gridY = -(int)(transform.position.y)-1;

            GameManagerScript.grid[gridY, gridX].enemy = 1;

            SelectDirectionRandom();
            }
    }
    
    void OnDisable(){
        // Clears any see-through state left by invincibility, so a reused pooled enemy starts
        // opaque on animator layer 1.
        ResetAnimator();
        spriteRenderer.color = Color.white;
    }
    
    void ResetAnimator(){
        animator.Play("Opaque", 1);
        animator.SetBool("isTranslucent", false);
    }

    void Update()
    {
        if (GameManagerScript.isGamePaused) return;
        
        MoveToNextGridPoint();
        
        // Compares squared distance against the party's precision, so arrival is found without a
        // square root; only on arrival is a new direction chosen.
        if (Vector2.SqrMagnitude((Vector2)transform.position - nextGridPoint) < PartyMemberScript.vectorComparePrecision)
        {
            GetNewDirection();
            GetNextGridPoint();
        }
    }

    protected override void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag ("Ally")) {
            FollowerScript followerScript = other.GetComponent<FollowerScript>();
            
            // Allies that are not yet following ignore the enemy; only party members are killed.
            if(followerScript && followerScript.isFollowing) {
                followerScript.Kill();
                SpinAllAllies();
                
                SingletonNode<SoundManager>.Instance.PlayUIClip( SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL, 0f, false, 1f, 1f, SoundClipData.ClipType.SE );
                
                // The effect spawns halfway between the enemy and the ally.
                if(effect)
                    SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject( effect.name, PoolingManagerScript.ObjectType.EFFECT_OBJECT, Vector3.Lerp(transform.position, other.transform.position, 0.5f) );
                Kill();
            }
        }
    }

    public void SpinAllAllies() {
        // Walks from the tail toward the leader through parentScript, spinning each follower. The
        // loop stops at the first object whose exact type is not FollowerScript, so a subclass
        // would also end it.
        PartyMemberScript ally = PartyMemberScript.tail.GetComponent<PartyMemberScript>();
        while(ally.GetType().Equals(typeof(FollowerScript))) {
            FollowerScript followerAlly = (FollowerScript)ally;
            followerAlly.StartSpinning();
            ally = followerAlly.parentScript;
        }
    }

    public override void Kill()
    {
        // Unmarking reads nextGridPoint, so it comes before the object returns to the pool; the
        // decremented counter is static and shared by every spawner.
        enemySpawnerScript.RemoveEnemyScriptFromList(this);
        UnmarkPositionInGrid();
        EnemySpawnerScript.numberOfEnemiesInGrid--;
        SingletonNode<PoolingManagerScript>.Instance.DestroyPooledObject(this.gameObject);
    }

    public void DestroyEnemy()
    {
        if (effect)
            SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject( effect.name, PoolingManagerScript.ObjectType.EFFECT_OBJECT, transform.position );
        else
            Debug.Log("Enemy does not have an effect attached to it");

        Kill();
    }

    public override void ActivateInvincibility(float duration)
    {
        StartCoroutine("ActivateInvincibilityCoroutine", duration);
    }


    protected override void MarkPositionInGrid()
    {
        // Marks the tile being entered and clears the one being left; next (5, -3) and last (4,
        // -3) set grid[2, 4] to 1 and grid[2, 3] to 0.
        int gridX = (int)(nextGridPoint.x)-1;
        int gridY = -(int)(nextGridPoint.y)-1;
        
        GameManagerScript.grid[gridY, gridX].enemy = 1;
        
        gridX = (int)(lastGridPoint.x)-1;
        gridY = -(int)(lastGridPoint.y)-1;

        GameManagerScript.grid[gridY, gridX].enemy = 0;
    }

    protected override void UnmarkPositionInGrid()
    {
        int gridX = (int)(nextGridPoint.x)-1;
        int gridY = -(int)(nextGridPoint.y)-1;

        GameManagerScript.grid[gridY, gridX].enemy = 0;
    }

    protected override IEnumerator ActivateInvincibilityCoroutine(float duration)
    {
        // The collider stays off for the whole duration, so allies pass through; disabling the
        // object stops the coroutine before SetOpaque, and OnDisable then restores the opaque
        // look.
        collider2D.enabled = false;
        SetSeeThrough();
        yield return new WaitForSeconds(duration);
        collider2D.enabled = true;

        SetOpaque();
    }

    void GetNewDirection()
    {
        myEnemyMovementPattern();
    }

    /// <summary>
    /// Fisher-Yates shuffle: Random.Range(int, int) excludes the upper bound, so index i swaps with
    /// any of i..Length-1 and every order is equally likely.
    /// </summary>
    void Shuffle(int[] array)
    {
        for(int i=0; i<array.Length; i++)
        {
            int random = Random.Range(i, array.Length);
            int temp = array[i];
            array[i] = array[random];
            array[random] = temp;
        }
    }

    /// <summary>
    /// Tries the four directions in shuffled order and stops at the first that stays in the map,
    /// leads to a tile with nothing enemies avoid, and doesn't reverse the heading. Failing that,
    /// the fallbacks in order are: a clear tile reached by reversing (secondAlt), a non-obstacle
    /// tile ahead (thirdAlt), the same by reversing (fourthAlt), then any in-bounds direction, even
    /// into an obstacle (firstAlt). Each fallback holds the last qualifying direction in shuffled
    /// order.
    /// </summary>
    void SelectDirectionRandom()
    {
        // newDirectionIntCopy keeps the heading from before this choice and is used to spot
        // reversals, where 0 and 1 are opposites, as are 2 and 3.
        int newDirectionInt = (int)currentDirection;
        int newDirectionIntCopy = (int)currentDirection; // copy

        int[] randList = {0, 1, 2, 3};
        Shuffle(randList);

        int index = 0;

        int firstAlt = -1;
        int secondAlt = -1;
        int thirdAlt = -1;
        int fourthAlt = -1;

        bool stopLoop = false;
        while (!stopLoop && index <= 3)
        {
            newDirectionInt = randList[index];

            switch (newDirectionInt)
            {
                case 0:
                    // Case 0 checks row -y-2, the tile one up, matching the UP check in
                    // SelectDirectionPersistant; from nextGridPoint (5, -3) that is grid[1, 4].
                    if (nextGridPoint.y != minGridY)
                    {
                        firstAlt = 0;
                        
                        if (GameManagerScript.grid[-(int)nextGridPoint.y - 1 - 1, (int)nextGridPoint.x - 1].SumEntitiesAvoidedByEnemy() == 0)
                        {
                            if (newDirectionIntCopy != 1)
                            {
                                stopLoop = true;
                            }
                            else
                            {
                                secondAlt = 0;
                            }
                        }
                        else if (GameManagerScript.grid[-(int)nextGridPoint.y - 1 - 1,
                           (int)nextGridPoint.x - 1].SumObstacleEntities() == 0)
                        { 
                            if (newDirectionIntCopy != 1)
                            {
                                thirdAlt = 0;
                            }
                            else
                            {
                                fourthAlt = 0;
                            }
                        }
                    }
                    break;
                case 1:
                    // Case 1 checks one row down, grid[-y, x-1]; from (5, -3) that is grid[3, 4].
                    if (nextGridPoint.y != maxGridY)
                    {
                        firstAlt = 1;

                        if (GameManagerScript.grid[-(int)nextGridPoint.y + 1 - 1, (int)nextGridPoint.x - 1].SumEntitiesAvoidedByEnemy() == 0)
                        {
                            if (newDirectionIntCopy != 0)
                            {
                                stopLoop = true;
                            }
                            else
                            {
                                secondAlt = 1;
                            }
                        }
                        else if (GameManagerScript.grid[-(int)nextGridPoint.y + 1 - 1,
                           (int)nextGridPoint.x - 1].SumObstacleEntities() == 0)
                        {
                            if (newDirectionIntCopy != 0)
                            {
                                thirdAlt = 1;
                            }
                            else
                            {
                                fourthAlt = 1;
                            }
                        }
                    }
                    break;
                    
                case 2: //left
                    // Case 2 checks one column left, grid[-y-1, x-2]; from (5, -3) that is grid[2,
                    // 3].
                    if (nextGridPoint.x != minGridX)
                    {
                        firstAlt = 2;

                        if (GameManagerScript.grid[-(int)nextGridPoint.y - 1, (int)nextGridPoint.x - 1 - 1].SumEntitiesAvoidedByEnemy() == 0)
                        {
                            if (newDirectionIntCopy != 3)
                            {
                                stopLoop = true;
                            }
                            else
                            {
                                secondAlt = 2;
                            }
                        }
                        else if (GameManagerScript.grid[-(int)nextGridPoint.y - 1,
                           (int)nextGridPoint.x - 1 - 1].SumObstacleEntities() == 0)
                        {
                            if (newDirectionIntCopy != 3)
                            {
                                thirdAlt = 2;
                            }
                            else
                            {
                                fourthAlt = 2;
                            }
                        }
                    }
                    break;
                case 3: //right
                    // Case 3 checks one column right, grid[-y-1, x]; from (5, -3) that is grid[2,
                    // 5].
                    if (nextGridPoint.x != maxGridX)
                    {
                        firstAlt = 3;

                        if (GameManagerScript.grid[-(int)nextGridPoint.y - 1, (int)nextGridPoint.x + 1 - 1].SumEntitiesAvoidedByEnemy() == 0)
                        {
                            if (newDirectionIntCopy != 2)
                            { 
                                stopLoop = true;
                            }
                            else
                            {
                                secondAlt = 3;
                            }
                        }
                        else if (GameManagerScript.grid[-(int)nextGridPoint.y - 1,
                                     (int)nextGridPoint.x + 1 - 1].SumObstacleEntities() == 0)
                        {
                            if (newDirectionIntCopy != 2)
                            {
                                thirdAlt = 3;
                            }
                            else
                            {
                                fourthAlt = 3;
                            }
                        }
                    }
                    break;
            }

            index++;
        }

        // When no ideal direction was found, newDirectionInt still holds the last shuffled value,
        // and that value is kept if every fallback is empty. Example: heading right (3) into a
        // dead end with walls up, down and right and a clear tile to the left, only left
        // qualifies, as secondAlt, so the enemy turns back.
        if(!stopLoop)
        {
            if(secondAlt != -1)
            {
                newDirectionInt = secondAlt;
            }
            else if(thirdAlt != -1)
            {
                newDirectionInt = thirdAlt;
            }
            else if(fourthAlt != -1)
            {
                newDirectionInt = fourthAlt; 
            }
            else if (firstAlt != -1)
            {
                newDirectionInt = firstAlt;

                Debug.Log("Warning: Enemy " + this.name + " is walking through obstacles.");
            }
            else
            {
                Debug.Log("Warning: Enemy " + this.name + " has walked outside of the wall boundary.");
            }
        }
        
        // The int becomes a Direction by enum order, which has to match 0 up, 1 down, 2 left, 3
        // right as used above.
        currentDirection = (Direction)newDirectionInt;
    }

    void SelectDirectionPersistantRandom()
    {
        // While tiles remain the heading is kept, though SelectDirectionPersistant can still turn
        // and reset the count when blocked. The decrement runs in every case, so a fresh count of
        // n gives n-1 straight tiles before the next random turn.
        if (persistantRandomMovementGridCount > 0)
        {
            SelectDirectionPersistant();
        }
        else
        {
            SelectDirectionRandom();
            persistantRandomMovementGridCount = Random.Range(minPRMovementDistance, maxPRMovementDistance);
        }

        persistantRandomMovementGridCount--;
    }

    void SelectDirectionPersistant()
    {
        // Returns early, keeping the heading, when the move stays in bounds and the tile ahead
        // holds nothing enemies avoid; otherwise it falls through to a random turn.
        switch (currentDirection)
        {
            case Direction.UP:
                if (!(nextGridPoint.y == minGridY ||
                    GameManagerScript.grid[-(int)nextGridPoint.y - 1 - 1,
                    (int)nextGridPoint.x - 1].SumEntitiesAvoidedByEnemy() != 0))
                {
                    return;
                }
                break;
            case Direction.DOWN:
                if (!(nextGridPoint.y == maxGridY ||
                    GameManagerScript.grid[-(int)nextGridPoint.y + 1 - 1,
                    (int)nextGridPoint.x - 1].SumEntitiesAvoidedByEnemy() != 0))
                {
                    return;
                }
                break;
            case Direction.LEFT:
                if (!(nextGridPoint.x == minGridX ||
                    GameManagerScript.grid[-(int)nextGridPoint.y - 1,
                    (int)nextGridPoint.x - 1 - 1].SumEntitiesAvoidedByEnemy() != 0))
                {
                    return;
                }
                break;
            case Direction.RIGHT:
                if (!(nextGridPoint.x == maxGridX ||
                    GameManagerScript.grid[-(int)nextGridPoint.y - 1,
                    (int)nextGridPoint.x + 1 - 1].SumEntitiesAvoidedByEnemy() != 0))
                {
                    return;
                }
                break;
        }

        SelectDirectionRandom();
        // This reset includes the upper bound, so min 2 and max 5 give 2 to 5 tiles, while the
        // resets in Start and SelectDirectionPersistantRandom give 2 to 4.
        persistantRandomMovementGridCount = Random.Range(minPRMovementDistance, maxPRMovementDistance + 1);
    }
}
