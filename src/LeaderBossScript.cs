/*
 * Drives the boss-stage party leader by reacting to trigger contacts by tag. Collecting free
 * allies speeds up the party and counts down the remaining allies, which first reveals and then
 * transforms the boss. Hitting an obstacle or an enemy ends the game, unless an equipped auto
 * potion or auto bomb can be spent, once each. Touching the last charge point arms one boss
 * attack, and touching the boss either lands that attack or just bounces the party back.
 */
using UnityEngine;

public class LeaderBossScript : LeaderScript
{
    public int alliesRequiredForBossSpawn;
    public GameObject bossGameObject;
    public DemonLordScript bossScript;
    public EnemySpawnerScript enemySpawnerScript;
    bool canAttackBoss;

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag ("Ally")){
            if(other.transform == child){ //unity frame delay
                return;
            }
            FollowerScript followerScript = other.GetComponent<FollowerScript>();
            // Only allies not yet in the party are recruited; each one joins at the tail and
            // lowers the remaining count shown in the UI.
            if(followerScript && followerScript.isFollowing == false){
                AddFollowerToTail(other.transform);
                allySpawnerScript.numberOfAlliesRemaining--;
                allySpawnerScript.UpdateRemainingAlliesUI();
                
                // Pickups raise speed only while it is below 4.
                if(movementSpeed < 4f) {
                    IncreasePartySpeed(0.1f, 0.015f);
                }
                
                // Example with alliesRequiredForBossSpawn 3: at 3, 2 or 1 remaining, the boss
                // object is activated and another ally spawns. At 0 the enemies are cleared, the
                // barrier animation plays, item spawning stops and the boss transforms, with no
                // further ally spawned.
                if(allySpawnerScript.numberOfAlliesRemaining <= 0){//spawn boss
                    enemySpawnerScript.KillAllEnemies();
                    ActivateForceFieldBarriersAnimation();
                    ItemSpawnerScript.isSpawning = false;
                    bossScript.PlayTransformAnimation();
                }else if(allySpawnerScript.numberOfAlliesRemaining <= alliesRequiredForBossSpawn){
                    bossGameObject.SetActive(true);
                    allySpawnerScript.SpawnAllyAfterSeconds();
                }else{
                    allySpawnerScript.SpawnAllyAfterSeconds();
                }
                
                SingletonNode<SoundManager>.Instance.PlayUIClip( SoundManager.UISoundClipEnum.SE_GET_FRIEND, 0f, false, 1f, 1f, SoundClipData.ClipType.SE );
            }
        }else if(other.CompareTag("Obstacle")){
            
            // The potion saves the party only once, only when it is auto-equipped and in stock,
            // and only for obstacles on layer 10. Any other obstacle hit disables the leader's
            // collider, starts the game manager's end sequence, shows game over and plays the
            // defeat animation. The hit sound plays in both cases.
            if( !hasUsedAutoPotion &&
                SingletonNode<UserStatusManager>.Instance.IsAutoEquippedItem( ShopItemListAsset.ItemIDEnum.POTION ) &&
                SingletonNode<UserStatusManager>.Instance.GetCurrentPotion() != 0 &&
                other.gameObject.layer == 10 ){
                
                automaticPotionScript.gameObject.SetActive(true);
                automaticPotionScript.ActivateItemEffect(this);
                automaticPotionScript.transform.parent = GamePlay.CurrentGameManager.transform;
                hasUsedAutoPotion = true;
                GameManagerScript.shieldAchievementValues.itemsUsed++;
                
                SingletonNode<UserStatusManager>.Instance.AdjustUserItem( ShopItemListAsset.ItemIDEnum.POTION, -1 );
                var message = new System.Collections.Generic.Dictionary<System.String, System.Object>();
                message[ "key" ] = "Update.Potion.Auto.Used";
                SingletonNode<GameRoot>.Instance.SendInterStateMessage< StageState >( "UpdateGamePlayUI", message );
            }else{
                collider2D.enabled = false;
                StartCoroutine(GamePlay.CurrentGameManager.EndGame());
                cameraScript.DisplayGameOver();
                PlayPartyDefeatedAnimation();
            }
            
            SingletonNode<SoundManager>.Instance.PlayUIClip( SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL, 0f, false, 1f, 1f, SoundClipData.ClipType.SE );
            
        }else if(other.CompareTag("Enemy")){
            // Follows the potion pattern for any enemy, with no layer check: stock drops by one
            // and the UI is told through the Update.Bom.Auto.Used key.
            if( !hasUsedAutoBomb &&
                SingletonNode<UserStatusManager>.Instance.IsAutoEquippedItem( ShopItemListAsset.ItemIDEnum.BOM ) &&
                SingletonNode<UserStatusManager>.Instance.GetCurrentBom() != 0 ){
                
                automaticBombScript.gameObject.SetActive(true);
                automaticBombScript.ActivateItemEffect(this);
                automaticBombScript.transform.parent = GamePlay.CurrentGameManager.transform;
                hasUsedAutoBomb = true;
                GameManagerScript.shieldAchievementValues.itemsUsed++;
                
                SingletonNode<UserStatusManager>.Instance.AdjustUserItem( ShopItemListAsset.ItemIDEnum.BOM, -1 );
                var message = new System.Collections.Generic.Dictionary<System.String, System.Object>();
                message[ "key" ] = "Update.Bom.Auto.Used";
                SingletonNode<GameRoot>.Instance.SendInterStateMessage< StageState >( "UpdateGamePlayUI", message );
            }else{
                collider2D.enabled = false;
                StartCoroutine(GamePlay.CurrentGameManager.EndGame());
                cameraScript.DisplayGameOver();
                PlayPartyDefeatedAnimation();
            }
            
            SingletonNode<SoundManager>.Instance.PlayUIClip( SoundManager.UISoundClipEnum.SE_PLAYER_HIT_WALL, 0f, false, 1f, 1f, SoundClipData.ClipType.SE );
            
        }else if(other.CompareTag("Boss")){
            // canAttackBoss is set only by the last charge point and cleared after one hit, so
            // each attack needs the chain completed again; without it the base ReflectDirection
            // runs, not this class's override.
            if(canAttackBoss) {
                if(bossScript.currentBossPhase == DemonLordScript.BossPhases.ENERGY_PHASE){
                    DeactivateSpeedUpEffects();
                }
                bossScript.AttackBoss();
                ReflectDirection();
                canAttackBoss = false;
                
            }else{
                base.ReflectDirection ();
            }
        }else if(other.CompareTag("ChargePoint")){
            // Advances the chain, and reaching its end arms a boss attack. Each charge point
            // raises speed only while speed is below 6.4, but the speed-up animation plays every
            // time.
            ChargePointScript chargePointScript = other.GetComponent<ChargePointScript>();
            chargePointScript.ActivateNextChargePoint();
            if(chargePointScript.nextChargePointScript == null){
                canAttackBoss = true;
            }
            
            SingletonNode<SoundManager>.Instance.PlayUIClip( SoundManager.UISoundClipEnum.SE_PLAYER_SPEEDUP, 0f, false, 1f, 1f, SoundClipData.ClipType.SE );
            
            if(movementSpeed < 6.4f) {
                GamePlay.CurrentGameManager.IncreaseFootstepsPitch(0.025f);
                IncreasePartySpeed(0.2f, 0.03f);
            }
            IncreasePartySpeedAnimation();
        }
    }
    
    /// <summary>
    /// Turns the party around by setting both the current and the queued direction to the opposite,
    /// so a pending turn can't undo the bounce, and nextGridPoint shifts one tile the new way;
    /// heading UP toward (5, -3), the target becomes (5, -4) heading DOWN.
    /// </summary>
    protected override void ReflectDirection ()
    {
        switch(currentDirection){
            case LeaderScript.Direction.UP:
                currentDirection = nextDirection = LeaderScript.Direction.DOWN;
                nextGridPoint -= Vector2.up;
                break;
            case LeaderScript.Direction.DOWN:
                currentDirection = nextDirection = LeaderScript.Direction.UP;
                nextGridPoint += Vector2.up;
                break;
            case LeaderScript.Direction.LEFT:
                currentDirection = nextDirection = Direction.RIGHT;
                nextGridPoint += Vector2.right;
                break;
            case LeaderScript.Direction.RIGHT:
                currentDirection = nextDirection = Direction.LEFT;
                nextGridPoint -= Vector2.right;
                break;
        }
    }
}
