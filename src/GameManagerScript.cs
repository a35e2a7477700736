/*
 * Holds the stage-wide state that other scripts read and write: a static grid of per-cell entity
 * counts, a pause flag, the control-reversal setting and the stage statistics. Awake builds the
 * grid at the configured size and resets the statistics. The pause, clear, game-over and
 * boss-death coroutines each pause the game, silence audio, disable the HUD pause button, and then
 * send a state message to StageState. FollowerScript reads the grid and the pause flag, turning a
 * world position (x, y) into grid[-y - 1, x - 1].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManagerScript : MonoBehaviour {

    /// <summary>
    /// Per-cell counters that scripts add to and subtract from, so each field is a count of
    /// occupants rather than a flag.
    /// </summary>
    public struct CellContents {
        public int obstacle;
        public int leader;
        public int stoneAlly;
        public int partyAlly;
        public int enemy;

        /// <summary>
        /// Sums all entities.
        /// </summary>
        public int SumAllEntities() {
            return this.obstacle + this.leader + this.stoneAlly + this.partyAlly + this.enemy;
        }

        /// <summary>
        /// Sums all entities that the enemy AI avoids
        /// </summary>
        public int SumEntitiesAvoidedByEnemy() {
            // Leaves out leader and partyAlly, so a cell holding only party members counts as free
            // for the enemy.
            return this.obstacle + this.stoneAlly + this.enemy;
        }

        /// <summary>
        /// Sums all entities that block path
        /// </summary>
        /// <returns></returns>
        public int SumObstacleEntities() {
            return this.obstacle + this.stoneAlly;
        }
    };

    /// <summary>
    /// Stage statistics; FollowerScript increments alliesLost each time a spawned ally is lost.
    /// </summary>
    public struct ShieldAchievementValues {
        public float stageClearTime;
        public int alliesLost;
        public int itemsUsed;
    }

    public delegate void ShowGameClear();

    /// <summary>
    /// Grid width
    /// </summary>
    [Range(0, 50)]
    public int gridSizeX;

    /// <summary>
    /// Grid height
    /// </summary>
    [Range(0, 50)]
    public int gridSizeY;

    public bool isHidingGridVisual;

    public bool isBossSpawnable;
    public GameObject bossGameObject;
    public GameObject chargePoints;

    [HideInInspector]
    public BossScript bossScript;

    private EnemySpawnerScript enemySpawnerScript;
    private float stageStartTime;

    public static CellContents[,] grid;
    public static bool isGamePaused { get; private set; }
    public static bool isControlSchemeReversed;
    public static ShieldAchievementValues shieldAchievementValues;

    void Awake() {
        // Rows come first, so cells are read as grid[y, x]; both sizes are capped at 50 in the
        // Inspector.
        grid = new CellContents[gridSizeY, gridSizeX];
        
        // enemySpawnerScript is only looked up when a boss is assigned, and SpawnBoss relies on
        // the same check before it uses it.
        if (bossGameObject) {
            this.bossScript = bossGameObject.GetComponent<BossScript>();
            this.enemySpawnerScript = this.GetComponent<EnemySpawnerScript>();
        }

        SingletonNode<GamePlaySoundData>.Instance.audio.pitch = 1.0f;
        // The statistics are static, so they would carry over between stages without this reset.
        ResetShieldAchievementValues();
    }
    
    /// <summary>
    /// Pauses the game.
    /// </summary>
    public static void PauseGame() {
        SingletonNode<GamePlaySoundData>.Instance.audio.Stop();
        // A time scale of 0 freezes scaled time; FollowerScript.Update also returns early while
        // isGamePaused is true.
        Time.timeScale = 0.0f;
        isGamePaused = true;
    }

    /// <summary>
    /// Unpauses the game.
    /// </summary>
    public static void UnpauseGame() {
        SingletonNode<GamePlaySoundData>.Instance.audio.Play();
        Time.timeScale = 1f;
        isGamePaused = false;
        // The reversed-control setting is read again from storage on every unpause, so changes
        // made while paused take effect.
        isControlSchemeReversed = SingletonNode<DataStorageManager>.Instance.
            Read<bool>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString());
    }

    public IEnumerator ClearGame() {
        PauseGame();
        // Time.time is scaled and stops while paused, so paused time is left out. For example, a
        // stage that started at 12 s and clears at 95 s records 83 s.
        shieldAchievementValues.stageClearTime = Time.time - stageStartTime;

        SingletonNode<GamePlaySoundData>.Instance.audio.pitch = 1f;
        SingletonNode<SoundManager>.Instance.StopAll();
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.GAME_CLEAR, 0f);

        var param = new Dictionary<string, object>();
        param["key"] = "Update.PauseButton.Enable";
        param["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", param);

        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(5f));
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("GameClear", null);
    }

    public IEnumerator EndGame() {
        PauseGame();

        SingletonNode<GamePlaySoundData>.Instance.audio.pitch = 1f;
        SingletonNode<SoundManager>.Instance.StopAll();
        SingletonNode<SoundManager>.Instance.PlayUIClip("Game_Over",
                SoundManager.UISoundClipEnum.GAME_OVER);

        var param = new Dictionary<string, object>();
        param["key"] = "Update.PauseButton.Enable";
        param["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", param);
        
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(0.5f));
        // Runs alongside the remaining wait, so a touch after the first 0.5 s can send GameOver
        // before the full 7 s have passed.
        StartCoroutine(CheckForSkipInput());
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(6.5f));
        SingletonNode<SoundManager>.Instance.StopUIClip("Game_Over");
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("GameOver", null);
    }

    /// <summary>
    /// Increases the footsteps pitch.
    /// </summary>
    public void IncreaseFootstepsPitch(float pitchDelta = 0.075f) {
        // The check is made before adding, so the pitch can end slightly above 2. For example,
        // 1.95 + 0.075 gives 2.025, and after that it no longer rises.
        if (SingletonNode<GamePlaySoundData>.Instance.audio.pitch < 2f) {
            SingletonNode<GamePlaySoundData>.Instance.audio.pitch += pitchDelta;
        }
    }

    /// <summary>
    /// Spawns the boss.
    /// </summary>
    public void SpawnBoss() {
        if (this.bossGameObject) {
            this.bossGameObject.SetActive(true);
            this.enemySpawnerScript.KillAllEnemies();
        }
    }

    /// <summary>
    /// Despawns the boss.
    /// </summary>
    public IEnumerator DespawnBoss(ShowGameClear showGameClear) {
        var param = new Dictionary<string, object>();
        param["key"] = "Update.PauseButton.Enable";
        param["value"] = false;
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", param);

        PauseGame();
        
        this.bossScript.PlayDeathAnimation();
        // Polls once per frame until the boss reports that its death animation has finished.
        while (!this.bossScript.isDeathAnimationDone) {
            yield return 0;
        }

        // ClearGame is started but not awaited, so showGameClear runs in the same frame, while the
        // clear sequence is still waiting.
        StartCoroutine(ClearGame());
        showGameClear();
    }

    public void ClearGameFinal() {
        StartCoroutine(ClearGameFinalCoroutine());
    }

    private IEnumerator CheckForSkipInput() {
        bool hasReceivedInput = false;
        while (!hasReceivedInput) {
            // Yields before checking, so any touch is checked from the next frame on; it keeps
            // looping until a touch enters the Began phase.
            yield return null;
            if (Input.touchCount > 0) {
                for (int i = 0; i < Input.touchCount; i++) {
                    if (Input.GetTouch(i).phase == TouchPhase.Began) {
                        SingletonNode<SoundManager>.Instance.StopUIClip("Game_Over");
                        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("GameOver", null);
                        
                        yield break;
                    }
                }
            }
        }
    }

    private IEnumerator ClearGameFinalCoroutine() {
        // Unlike ClearGame, this does not pause the game; it records the time and then waits with
        // no limit for a tap before sending GameClear.
        shieldAchievementValues.stageClearTime = Time.time - stageStartTime;
        SingletonNode<GamePlaySoundData>.Instance.audio.pitch = 1.0f;

        var hasReceivedInput = false;

        while (!hasReceivedInput) {
            yield return null;
            if (Input.touchCount > 0) {
                for (int i = 0; i < Input.touchCount; i++) {
                    if (Input.GetTouch(i).phase == TouchPhase.Began) {
                        SingletonNode<GameRoot>.Instance.SendInterStateMessage<StageState>("GameClear", null);
                        
                        yield break;
                    }
                }
            }
        }
    }

    private void ResetShieldAchievementValues() {
        stageStartTime = Time.time;
        shieldAchievementValues.stageClearTime = 0;
        shieldAchievementValues.alliesLost = 0;
        shieldAchievementValues.itemsUsed = 0;
    }
}
