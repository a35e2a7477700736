/*
 * Runs the final boss fight as a chain of coroutines. ActivateBossCutscene pans the camera to the
 * boss, then starts the first ice loop. PlayTransformAnimation swaps in a three-column ice loop.
 * Each AttackBoss call then breaks the current element's barrier, pauses the game for a 9-second
 * animation, and moves currentBossPhase to the next element. attackRoutine holds the one element
 * loop that is running and is swapped at each step. The last hit stops every routine, hides all
 * attack objects and plays the death animation. The HUD pause button is turned off for each
 * cutscene and turned back on after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemonLordScript : BossScript
{
    /// <summary>
    /// Order of the fight; AttackBoss moves one step along ICE → FIRE → LIGHTNING → ENERGY and ends
    /// the fight from ENERGY.
    /// </summary>
    public enum BossPhases
    {
        ICE_PHASE = 0,
        FIRE_PHASE = 1,
        LIGHTNING_PHASE = 2,
        ENERGY_PHASE = 3,
    }

    /// <summary>
    /// Routines index entries 0, 1 and 2 directly, so the three-column ice attacks expect at least
    /// three objects here.
    /// </summary>
    public GameObject[] iceAttackPrefabs;
    public GameObject fireAttackPrefab;
    public GameObject[] lightningAttackPrefabs;
    public GameObject energyAttackPrefab;

    public GameObject iceAttackSpawnAnimationSmall;
    public GameObject iceAttackSpawnAnimationLarge;

    public GameObject chargePointsIce;
    public GameObject chargePointsFire;
    public GameObject chargePointsLightning;
    public GameObject chargePointsEnergy;

    public GameObject meisaSparkle;
    public GameObject creditsObject;
    public GameObject minimapCamera;

    public SpriteRenderer barrierFrontSpriteRenderer;
    public SpriteRenderer barrierBackSpriteRenderer;

    // Tracker for attack phases
    public BossPhases currentBossPhase = BossPhases.ICE_PHASE;

    /// <summary>
    /// The element loop currently running; each barrier break stops it by this reference before
    /// storing and starting the next one.
    /// </summary>
    private IEnumerator attackRoutine;

    /// <summary>
    /// Grid bounds in world units. Y runs downward, so minGridY (-1) is the top row and maxGridY
    /// (-18) the bottom, which is why y clamps use minGridY as the upper limit.
    /// </summary>
    private float minGridX = 1f, minGridY = -1f, maxGridX = 19f, maxGridY = -18f; 

    /// <summary>
    /// Scratch position shared by the ice and lightning routines; each one overwrites it before
    /// use.
    /// </summary>
    private Vector3 targetSpawnPosition = Vector2.zero;

    /// <summary>
    /// Picks the barrier trigger from currentBossPhase, so it shows whichever phase is stored at
    /// the moment of the call.
    /// </summary>
    public override void PlayBarrierAnimation()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_REFLECT);

        switch (currentBossPhase)
        {
            case BossPhases.ICE_PHASE:
                animator.SetTrigger("isIceBarrierActivated");
                break;
            case BossPhases.FIRE_PHASE:
                animator.SetTrigger("isFireBarrierActivated");
                break;
            case BossPhases.LIGHTNING_PHASE:
                animator.SetTrigger("isLightningBarrierActivated");
                break;
            case BossPhases.ENERGY_PHASE:
                animator.SetTrigger("isEnergyBarrierActivated");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stops the pre-transform ice loop and its named "ice_attack" clip before the transform
    /// cutscene starts. It expects attackRoutine to already hold the loop started by
    /// ActivateBossCutscene.
    /// </summary>
    public void PlayTransformAnimation()
    {
        StopCoroutine(attackRoutine);
        SingletonNode<SoundManager>.Instance.StopUIClip("ice_attack");
        iceAttackPrefabs[0].SetActive(false);
        StartCoroutine(PlayTransformAnimationEnumerator());
    }

    /// <summary>
    /// Disables the pause button and switches the animator to unscaled time, so the death clip is
    /// not tied to the game's time scale after AttackBoss has paused the game.
    /// </summary>
    public override void PlayDeathAnimation()
    {
        Dictionary<string, object> uiParam = new Dictionary<string, object>();
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);
        SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM");
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_DEATH);

        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        animator.SetTrigger("isDead");
    }

    /// <summary>
    /// Each call ends the current phase. In the first three cases the coroutine runs only up to its
    /// first yield before the phase is advanced. So by the time it reaches PlayBarrierAnimation 9
    /// seconds later, currentBossPhase already names the new phase, and the new barrier is shown.
    /// </summary>
    public void AttackBoss()
    {
        SingletonNode<SoundManager>.Instance.StopAllSE();

        switch (currentBossPhase)
        {
            case BossPhases.ICE_PHASE:
                StartCoroutine(PlayIceBarrierBreakAnimation());
                currentBossPhase = BossPhases.FIRE_PHASE;
                break;

            case BossPhases.FIRE_PHASE:
                StartCoroutine(PlayFireBarrierBreakAnimation());
                currentBossPhase = BossPhases.LIGHTNING_PHASE;
                break;

            case BossPhases.LIGHTNING_PHASE:
                StartCoroutine(PlayLightningBarrierBreakAnimation());
                currentBossPhase = BossPhases.ENERGY_PHASE;
                break;

            // Final hit: ends the fight instead of advancing the phase.
            case BossPhases.ENERGY_PHASE:
                chargePointsEnergy.SetActive(false);
                // StopAllCoroutines is needed here rather than StopCoroutine(attackRoutine):
                // ExecuteAllAttacks was started by ExecuteEnergyAttack without being stored, so
                // stopping attackRoutine alone would leave it running.
                StopAllCoroutines();

                for (int i = 0; i < iceAttackPrefabs.Length; ++i)
                {
                    iceAttackPrefabs[i].SetActive(false);
                }
                fireAttackPrefab.SetActive(false);

                for (int i = 0; i < lightningAttackPrefabs.Length; ++i)
                {
                    lightningAttackPrefabs[i].SetActive(false);
                }
                energyAttackPrefab.SetActive(false);

                GameManagerScript.PauseGame();
                PlayDeathAnimation();

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ice-to-fire break. Steps: hide the ice attacks, pause for 9 seconds, then resume with the
    /// fire loop. The fire and lightning breaks below follow the same order.
    /// </summary>
    protected IEnumerator PlayIceBarrierBreakAnimation()
    {
        Dictionary<string, object> uiParam = new Dictionary<string, object>();
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        // Stop the old loop first, so it cannot reactivate the ice objects that are hidden next.
        StopCoroutine(attackRoutine);

        for (int i = 0; i < iceAttackPrefabs.Length; ++i)
        {
            iceAttackPrefabs[i].SetActive(false);
        }

        chargePointsIce.SetActive(false);

        GameManagerScript.PauseGame();
        BossScript.isBossBeingSummoned = true;
        // Unscaled time lets the break animation advance while the game is paused.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_CHANGE_FIRE);
        animator.SetTrigger("isIceBarrierBroken");

        // TimeManagerScript's wait is used here rather than WaitForSeconds. The attack loops use
        // WaitForSeconds, which follows Time.timeScale.
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(9f));

        animator.updateMode = AnimatorUpdateMode.Normal;

        BossScript.isBossBeingSummoned = false;
        GameManagerScript.UnpauseGame();

        // Runs after the phase was advanced by AttackBoss, so this shows the fire barrier.
        PlayBarrierAnimation();
        chargePointsFire.SetActive(true);

        // Store the new loop before starting it so the next break can stop it.
        attackRoutine = ExecuteFireAttack();
        StartCoroutine(attackRoutine);

        // Reuses the same message dictionary, flipping only the value to re-enable the pause
        // button.
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = true;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);
    }

    /// <summary>
    /// Fire-to-lightning break; same step order as the ice break.
    /// </summary>
    protected IEnumerator PlayFireBarrierBreakAnimation()
    {
        Dictionary<string, object> uiParam = new Dictionary<string, object>();
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        StopCoroutine(attackRoutine);
        fireAttackPrefab.SetActive(false);

        chargePointsFire.SetActive(false);

        GameManagerScript.PauseGame();
        BossScript.isBossBeingSummoned = true;
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_CHANGE_LIGHTNING);
        animator.SetTrigger("isFireBarrierBroken");

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(9f));

        animator.updateMode = AnimatorUpdateMode.Normal;

        BossScript.isBossBeingSummoned = false;
        GameManagerScript.UnpauseGame();

        PlayBarrierAnimation();
        chargePointsLightning.SetActive(true);

        attackRoutine = ExecuteLightningAttack();
        StartCoroutine(attackRoutine);

        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = true;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);
    }

    /// <summary>
    /// Lightning-to-energy break. The energy loop it starts also launches ExecuteAllAttacks.
    /// </summary>
    protected IEnumerator PlayLightningBarrierBreakAnimation()
    {
        Dictionary<string, object> uiParam = new Dictionary<string, object>();
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        StopCoroutine(attackRoutine);

        for (int i = 0; i < lightningAttackPrefabs.Length; ++i)
        {
            lightningAttackPrefabs[i].SetActive(false);
        }

        chargePointsLightning.SetActive(false);

        GameManagerScript.PauseGame();
        BossScript.isBossBeingSummoned = true;
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_CHANGE_ENERGY);
        animator.SetTrigger("isLightningBarrierBroken");

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(9f));

        animator.updateMode = AnimatorUpdateMode.Normal;

        BossScript.isBossBeingSummoned = false;
        GameManagerScript.UnpauseGame();

        PlayBarrierAnimation();

        chargePointsEnergy.SetActive(true);

        attackRoutine = ExecuteEnergyAttack();
        StartCoroutine(attackRoutine);

        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = true;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);
    }


    /// <summary>
    /// Mid-fight transform cutscene. Steps: pan the camera to the boss, play a 14-second animation,
    /// pan back, then start the three-column ice loop.
    /// </summary>
    protected IEnumerator PlayTransformAnimationEnumerator()
    {
        BossScript.isBossBeingSummoned = true;
        // Lowers the shake amount for the cutscene; it is set to 0.1 near the end of this routine.
        BossScript.cameraShakeDistance = 0.02f;

        SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM");
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        Dictionary<string, object> uiParam = new Dictionary<string, object>();
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        GameManagerScript.PauseGame();
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(1f));

        // Pan camera to boss
        Vector3 originalCameraPosition = mainCamera.transform.position;
        // Z is fixed at -1 so the camera stays in front of the scene while it moves over the boss.
        Vector3 bossPosition = new Vector3(transform.position.x, transform.position.y, -1f);

        // MoveTowards advances at most cameraSpeed × customDeltaTime per frame and never
        // overshoots. The loop ends once the squared distance is within epsilon.
        while ((mainCamera.transform.position - bossPosition).sqrMagnitude > epsilon)
        {
            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, bossPosition, cameraSpeed * TimeManagerScript.customDeltaTime);
            yield return null;
        }

        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_TURN);
        animator.SetTrigger("hasTransformed");

        // Play transform animation
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(14f));

        // Send camera back to player
        while ((mainCamera.transform.position - originalCameraPosition).sqrMagnitude > epsilon)
        {
            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, originalCameraPosition, cameraSpeed * TimeManagerScript.customDeltaTime);
            yield return null;
        }

        // Snaps the last tiny gap left by the epsilon check, so the camera returns exactly to
        // where it was.
        mainCamera.transform.position = originalCameraPosition;

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(1f));
        GameManagerScript.UnpauseGame();
        animator.updateMode = AnimatorUpdateMode.Normal;

        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = true;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        BossScript.cameraShakeDistance = 0.1f;
        BossScript.isBossBeingSummoned = false;

        // Hides the large spawn effect that ShakeCamera3 turned on.
        iceAttackSpawnAnimationLarge.SetActive(false);
        chargePointsIce.SetActive(true);

        // Stops the loop again in case it was restarted since PlayTransformAnimation stopped it.
        StopCoroutine(attackRoutine);
        attackRoutine = ExecuteIceAttackPostTransform();
        StartCoroutine(attackRoutine);
    }

    /// <summary>
    /// Opening cutscene. Steps: pause, pan to the boss, play the summon sound and small ice effect,
    /// pan back, unpause, start the boss music, then start the first ice loop.
    /// </summary>
    protected override IEnumerator ActivateBossCutscene()
    {
        BossScript.isBossBeingSummoned = true;

        SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM");

        Dictionary<string, object> uiParam = new Dictionary<string, object>();
        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        GameManagerScript.PauseGame();
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(1f));

        // Pan camera to boss
        Vector3 originalCameraPosition = mainCamera.transform.position;
        Vector3 bossPosition = new Vector3(transform.position.x, transform.position.y, -1f);

        while ((mainCamera.transform.position - bossPosition).sqrMagnitude > epsilon)
        {
            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, bossPosition, cameraSpeed * TimeManagerScript.customDeltaTime);
            yield return null;
        }

        // Play boss summon animation
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        // The summon sound depends on the boss animation type set in BossScript.
        if (bossAnimationType == BossAnimationType.BOSS_ANIMATION_GROUNDED)
        {
            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_POP_01);
        }
        else
        {
            SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_POP_02);
        }

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(3f));

        iceAttackSpawnAnimationSmall.SetActive(true);
        PlayIceSound();

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(3f));

        // Send camera back to player
        iceAttackSpawnAnimationSmall.SetActive(false);

        while ((mainCamera.transform.position - originalCameraPosition).sqrMagnitude > epsilon)
        {
            mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, originalCameraPosition, cameraSpeed * TimeManagerScript.customDeltaTime);
            yield return null;
        }

        mainCamera.transform.position = originalCameraPosition;

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(1f));
        GameManagerScript.UnpauseGame();
        animator.updateMode = AnimatorUpdateMode.Normal;

        // The boss music goes on the "StageSelect_BGM" channel, the same name the death and
        // transform routines stop.
        SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_LAST_STAGE_BOSS);

        uiParam["key"] = "Update.PauseButton.Enable";
        uiParam["value"] = true;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", uiParam);

        BossScript.isBossBeingSummoned = false;

        // Starts the single-column ice loop; PlayTransformAnimation later stops it through this
        // field.
        attackRoutine = ExecuteIceAttackPreTransform();
        StartCoroutine(attackRoutine);
    }

    /// <summary>
    /// Turns off the minimap camera and removes every DRANETECController view under the gameplay UI
    /// layer, then switches the background music.
    /// </summary>
    protected void PlayEndingSequence()
    {
        minimapCamera.SetActive(false);

        // Collected into an array first so views are removed one by one from a fixed list.
        DRANETECController[] guiControllers =
            SingletonNode<ViewManager>.Instance.GamePlayUILayer.GetComponentsInChildren<DRANETECController>();
        foreach (DRANETECController controller in guiControllers)
        {
            SingletonNode<ViewManager>.Instance.RemoveView(controller);
        }

        SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_MYPAGE);
    }

    protected void PlaySparkleEffect()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_GET_POTION);
        meisaSparkle.SetActive(true);
        // Fades the background channel out; the 10f passed to StopUIClip.
        SingletonNode<SoundManager>.Instance.StopUIClip("StageSelect_BGM", 10f);
    }

    /// <summary>
    /// Short shake with a fixed distance of 0.035 for the given time.
    /// </summary>
    protected void ShakeCamera2(float shakeTime)
    {
        BossScript.cameraShakeTime = shakeTime;
        BossScript.cameraShakeDistance = 0.035f;
        StartCoroutine(ShakeCameraCoroutine());
    }

    /// <summary>
    /// Starts the boss music, shows the large ice spawn effect, and shakes for a fixed 3 seconds at
    /// the given distance.
    /// </summary>
    protected void ShakeCamera3(float shakeDistance)
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip("StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_LAST_BOSS);
        iceAttackSpawnAnimationLarge.SetActive(true);
        BossScript.cameraShakeTime = 3f;
        BossScript.cameraShakeDistance = shakeDistance;
        StartCoroutine(ShakeCameraCoroutine());
    }

    /// <summary>
    /// Single-column ice loop: hide the object, wait 3 seconds, place it ahead of the leader, show
    /// it for 3 seconds, and repeat.
    /// </summary>
    protected IEnumerator ExecuteIceAttackPreTransform()
    {
        while (true)
        {
            iceAttackPrefabs[0].SetActive(false);
            // WaitForSeconds follows Time.timeScale, so this loop stalls while the game is paused.
            yield return new WaitForSeconds(3f);
            yield return null;

            // Aims three steps ahead along the leader's last move. Example: last (4,-5), next
            // (5,-5) gives (1,0)·3 + (5,-5) = (8,-5). Example near the edge: last (17,-2), next
            // (18,-2) gives (21,-2), which the clamp below turns into x 19.
            targetSpawnPosition = (GamePlay.CurrentLeaderScript.nextGridPoint - GamePlay.CurrentLeaderScript.lastGridPoint) * 3f + GamePlay.CurrentLeaderScript.nextGridPoint;

            // Clamp x to actual grid size
            if (targetSpawnPosition.x > maxGridX)
            {
                targetSpawnPosition.x = maxGridX;
            }

            else if (targetSpawnPosition.x < minGridX)
            {
                targetSpawnPosition.x = minGridX;
            }

            // Clamp y to actual grid size
            if (targetSpawnPosition.y > minGridY)
            {
                // Y above the top row (-1) is pulled down to -1; y below -18 is raised to -18.
                targetSpawnPosition.y = minGridY;
            }
            else if (targetSpawnPosition.y < maxGridY)
            {
                targetSpawnPosition.y = maxGridY;
            }

            iceAttackPrefabs[0].transform.position = targetSpawnPosition;
            iceAttackPrefabs[0].SetActive(true);
            // Plays on the named "ice_attack" channel so PlayTransformAnimation can stop this
            // sound by name.
            SingletonNode<SoundManager>.Instance.PlayUIClip("ice_attack", SoundManager.UISoundClipEnum.SE_LAST_BOSS_ICE);
            yield return null;
            yield return new WaitForSeconds(3f);
            yield return null;
        }
    }

    /// <summary>
    /// Three-column ice loop. It places the centre column on the leader's predicted tile, then adds
    /// columns 2 units to each side half a second later. Columns that would leave the grid are
    /// skipped.
    /// </summary>
    protected IEnumerator ExecuteIceAttackPostTransform()
    {
        while (true)
        {
            // Clear all three before the next round, since a skipped side column may still be
            // active from an earlier round.
            iceAttackPrefabs[0].SetActive(false);
            iceAttackPrefabs[1].SetActive(false);
            iceAttackPrefabs[2].SetActive(false);
            yield return new WaitForSeconds(1f);
            yield return null;
            // Same prediction and clamp as the single-column loop.
            targetSpawnPosition = (GamePlay.CurrentLeaderScript.nextGridPoint - GamePlay.CurrentLeaderScript.lastGridPoint) * 3f + GamePlay.CurrentLeaderScript.nextGridPoint;

            // Clamp x to actual grid size
            if (targetSpawnPosition.x > maxGridX)
            {
                targetSpawnPosition.x = maxGridX;
            }

            else if (targetSpawnPosition.x < minGridX)
            {
                targetSpawnPosition.x = minGridX;
            }

            // Clamp y to actual grid size
            if (targetSpawnPosition.y > minGridY)
            {
                targetSpawnPosition.y = minGridY;
            }
            else if (targetSpawnPosition.y < maxGridY)
            {
                targetSpawnPosition.y = maxGridY;
            }

            // Spawn middle ice attack
            iceAttackPrefabs[0].transform.position = targetSpawnPosition;
            iceAttackPrefabs[0].SetActive(true);
            PlayIceSound();

            yield return new WaitForSeconds(0.5f);
            yield return null;

            // Spawn left ice attack
            targetSpawnPosition.x -= 2f;

            // Left column at centre −2. Example: centre x 2 gives 0, below minGridX 1, so it is
            // skipped.
            if (targetSpawnPosition.x >= minGridX)
            {
                iceAttackPrefabs[1].transform.position = targetSpawnPosition;
                iceAttackPrefabs[1].SetActive(true);
            }

            // Spawn right ice attack
            targetSpawnPosition.x += 4f;

            // X is now centre +2 because 4 was added after the −2. Example: centre x 19 gives 21,
            // above maxGridX, so the right column is skipped.
            if (targetSpawnPosition.x <= maxGridX)
            {
                iceAttackPrefabs[2].transform.position = targetSpawnPosition;
                iceAttackPrefabs[2].SetActive(true);
            }

            // This second sound plays even when both side columns were skipped.
            PlayIceSound();
            yield return new WaitForSeconds(3f);
            yield return null;
        }
    }

    /// <summary>
    /// Fire loop: off 0.5 s, on 7.5 s, so one cycle is about 8 seconds plus a few frames.
    /// </summary>
    protected IEnumerator ExecuteFireAttack()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            yield return null;

            fireAttackPrefab.SetActive(true);
            PlayFireSound();
            yield return new WaitForSeconds(7.5f);
            yield return null;
            fireAttackPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Lightning loop: clear all strikes, wait 2 s, place each strike at a random tile, and hold
    /// for 4 s.
    /// </summary>
    protected IEnumerator ExecuteLightningAttack()
    {
        while (true)
        {
            for (int i = 0; i < lightningAttackPrefabs.Length; ++i)
            {
                lightningAttackPrefabs[i].SetActive(false);
            }

            yield return new WaitForSeconds(2f);
            yield return null;

            for (int i = 0; i < lightningAttackPrefabs.Length; ++i)
            {
                // Integer Random.Range excludes its max. So x is drawn from 4–15 and y from -15 to
                // -5. The redraw loop rejects the box x 9–11, y -9 to -7.
                targetSpawnPosition.x = Random.Range((int)minGridX + 3, (int)maxGridX - 3);
                targetSpawnPosition.y = Random.Range((int)maxGridY + 3, (int)minGridY - 3);

                // Make sure that the spawned attack does not appear near the player (padding of 2 tiles)
                while (targetSpawnPosition.x < 12 && (targetSpawnPosition.x > 8 && (targetSpawnPosition.y < -6 && targetSpawnPosition.y > -10)))
                {
                    targetSpawnPosition.x = Random.Range((int)minGridX + 3, (int)maxGridX - 3);
                    targetSpawnPosition.y = Random.Range((int)maxGridY + 3, (int)minGridY - 3);
                }

                // The redraw leaves z unchanged, so each strike keeps targetSpawnPosition's
                // current z.
                lightningAttackPrefabs[i].transform.position = targetSpawnPosition;
                lightningAttackPrefabs[i].SetActive(true);
            }

            PlayLightningSound();
            yield return new WaitForSeconds(4f);
            yield return null;
        }
    }

    /// <summary>
    /// Energy phase: starts ExecuteAllAttacks alongside, then cycles the energy ball 4 s on, 1 s
    /// off.
    /// </summary>
    protected IEnumerator ExecuteEnergyAttack()
    {
        // Not stored in attackRoutine; only the StopAllCoroutines in AttackBoss ends it.
        StartCoroutine(ExecuteAllAttacks());

        yield return new WaitForSeconds(2f);

        while (true)
        {
            yield return null;
            energyAttackPrefab.SetActive(true);
            PlayEnergyBallSound();
            yield return new WaitForSeconds(4f);
            yield return null;
            energyAttackPrefab.SetActive(false);
            yield return new WaitForSeconds(1f);
            yield return null;
        }
    }

    /// <summary>
    /// Runs the ice, fire and lightning patterns in turn as one long cycle: ice trio 3 s, gap 1 s,
    /// fire 7.5 s, gap 1 s, lightning 4 s, gap 1 s.
    /// </summary>
    protected IEnumerator ExecuteAllAttacks()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            yield return null;
            // Same three-ahead prediction and grid clamp as the ice loops.
            targetSpawnPosition = (GamePlay.CurrentLeaderScript.nextGridPoint - GamePlay.CurrentLeaderScript.lastGridPoint) * 3f + GamePlay.CurrentLeaderScript.nextGridPoint;

            // Clamp x to actual grid size
            if (targetSpawnPosition.x > maxGridX)
            {
                targetSpawnPosition.x = maxGridX;
            }

            else if (targetSpawnPosition.x < minGridX)
            {
                targetSpawnPosition.x = minGridX;
            }

            // Clamp y to actual grid size
            if (targetSpawnPosition.y > minGridY)
            {
                targetSpawnPosition.y = minGridY;
            }
            else if (targetSpawnPosition.y < maxGridY)
            {
                targetSpawnPosition.y = maxGridY;
            }

            // Spawn middle ice attack
            iceAttackPrefabs[0].transform.position = targetSpawnPosition;
            iceAttackPrefabs[0].SetActive(true);
            PlayIceSound();

            yield return new WaitForSeconds(0.5f);
            yield return null;

            // Spawn left ice attack
            targetSpawnPosition.x -= 2f;

            // Unlike the post-transform loop, each side column that spawns plays its own sound
            // here.
            if (targetSpawnPosition.x >= minGridX)
            {
                iceAttackPrefabs[1].transform.position = targetSpawnPosition;
                iceAttackPrefabs[1].SetActive(true);
                PlayIceSound();
            }

            // Spawn right ice attack
            targetSpawnPosition.x += 4f;

            if (targetSpawnPosition.x <= maxGridX)
            {
                iceAttackPrefabs[2].transform.position = targetSpawnPosition;
                iceAttackPrefabs[2].SetActive(true);
                PlayIceSound();
            }
            yield return new WaitForSeconds(3f);
            yield return null;

            // Clears all three after the hold, so a skipped side column is not left over from an
            // earlier cycle.
            iceAttackPrefabs[0].SetActive(false);
            iceAttackPrefabs[1].SetActive(false);
            iceAttackPrefabs[2].SetActive(false);

            yield return new WaitForSeconds(1f);
            yield return null;


            fireAttackPrefab.SetActive(true);
            PlayFireSound();
            yield return new WaitForSeconds(7.5f);
            yield return null;
            fireAttackPrefab.SetActive(false);

            yield return new WaitForSeconds(1f);
            yield return null;

            // Same random placement and excluded box as ExecuteLightningAttack.
            for (int i = 0; i < lightningAttackPrefabs.Length; ++i)
            {
                targetSpawnPosition.x = Random.Range((int)minGridX + 3, (int)maxGridX - 3);
                targetSpawnPosition.y = Random.Range((int)maxGridY + 3, (int)minGridY - 3);

                // Make sure that the spawned attack does not appear near the player (padding of 2 tiles)
                while (targetSpawnPosition.x < 12 && (targetSpawnPosition.x > 8 && (targetSpawnPosition.y < -6 && targetSpawnPosition.y > -10)))
                {
                    targetSpawnPosition.x = Random.Range((int)minGridX + 3, (int)maxGridX - 3);
                    targetSpawnPosition.y = Random.Range((int)maxGridY + 3, (int)minGridY - 3);
                }

                lightningAttackPrefabs[i].transform.position = targetSpawnPosition;
                lightningAttackPrefabs[i].SetActive(true);
            }

            PlayLightningSound();
            yield return new WaitForSeconds(4f);
            yield return null;

            // Integer division turns off only the first half. Example: 5 strikes gives 5/2 = 2, so
            // indices 0 and 1; the rest stay active until the next lightning step moves them.
            for (int i = 0; i < lightningAttackPrefabs.Length / 2; ++i)
            {
                lightningAttackPrefabs[i].SetActive(false);
            }


            yield return new WaitForSeconds(1f);
            yield return null;
        }
    }

    /// <summary>
    /// These four helpers each play one fixed effect clip.
    /// </summary>
    protected void PlayIceSound()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_ICE);
    }

    protected void PlayFireSound()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_FIRE);
    }

    protected void PlayLightningSound()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_LIGHTNING);
    }

    protected void PlayEnergyBallSound()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_LAST_BOSS_ENERGY_BALL);
    }

    /// <summary>
    /// Shows the credits object.
    /// </summary>
    protected void ShowCreditsAnimation()
    {
        creditsObject.SetActive(true);
    }
}
