/*
 * Plays stages of the game through GameRun scripts and checks both the shown UI text and live
 * scene objects found with FindObjectOfType. Most tests enter through OpenStageMap, then move the
 * leader with StartFirstStage, CollectAllies, ChaseEnemy, Steer or PickUpItem. Each swipe is
 * computed from scene positions on a grid with x from 1 to 19 and y from -1 to -18, chosen by
 * Toward, Way, Step and InGrid. Several tests set UserStatusManager fields directly to skip to
 * later areas. Some reopen a save folder to check what an earlier run stored.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 13 to 15: the stage map, character selection, a stage played to its clear or its game over, the bosses and the items on the board.</summary>
public class StageTests
{
    /// <summary>Past the splash, then the game's main state opens the stage screen.</summary>
    static GameRun OpenStageMap(string save_folder = null)
    {
        // Passing an earlier run's SaveFolder lets a test check what that run saved.
        var game = new GameRun(save_folder);
        game.Do("frames 600");
        // The stage screen is opened by a message to the main state, not by clicks through My
        // Page.
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToStage");
        game.Do("frames 30");
        return game;
    }

    static UserStatusManager Status
    {
        get { return SingletonNode<UserStatusManager>.Instance; }
    }

    static int Remaining
    {
        // FindObjectOfType gives null when no AllySpawnerScript is in the scene, so this is read
        // only while a stage is running.
        get { return Object.FindObjectOfType<AllySpawnerScript>().numberOfAlliesRemaining; }
    }

    /// <summary>From the map: the first stage, its start, the first play's tutorial closed, the countdown.</summary>
    static void StartFirstStage(GameRun game)
    {
        // Stage1, then start, then back to close the first play's tutorial pop-up. wait 4 lets the
        // countdown, shown starting at 4, run out before play begins.
        game.Do("click Stage1\nframes 30\nclick StartButton\nframes 30\nback\nframes 30\nwait 4");
    }

    /// <summary>Plays on, frame by frame: the allies come in turn at the top and the bottom of the leader's column, so each one reached is followed by a swipe back the other way.</summary>
    static void CollectAllies(GameRun game)
    {
        // Starts downward. Each time the remaining count drops, the next ally waits at the other
        // end of the column, so the swipe direction flips.
        string direction = "down";
        // Bounded at 3600 frames; the loop ends early once Remaining reaches 0.
        for (int frame = 0; frame < 3600 && Remaining > 0; frame++)
        {
            int before = Remaining;
            game.Do("frames 1");
            // The spawner null check comes before the second read of Remaining, taken after the
            // frame has run.
            if (Object.FindObjectOfType<AllySpawnerScript>() != null && Remaining < before)
            {
                game.Do("swipe " + direction);
                direction = direction == "down" ? "up" : "down";
            }
        }
    }

    /// <summary>Steers the leader about the middle of the grid, then at the first enemy to appear, keeping off the walls, until the game stops or that enemy is gone; false if none came.</summary>
    static bool ChaseEnemy(GameRun game)
    {
        // Kept once found, so the chase follows the first enemy even after others appear.
        EnemyScript enemy = null;
        for (int step = 0; step < 600; step++)
        {
            if (enemy == null)
                enemy = Object.FindObjectOfType<EnemyScript>();
            // Returns true for both outcomes: contact pausing the game, or the enemy being
            // deactivated. Callers tell them apart afterwards by reading isGamePaused.
            if (GameManagerScript.isGamePaused || (enemy != null && !enemy.gameObject.activeInHierarchy))
                return true;
            // Until an enemy exists, the leader heads for (10, -9), near the grid's middle.
            game.Do("swipe " + Toward(GamePlay.CurrentLeaderScript.nextGridPoint, enemy != null ? (Vector2)enemy.transform.position : new Vector2(10, -9)));
            game.Do("frames 6");
        }
        // 600 steps of 6 frames, about 3600 frames, passed with no pause and no enemy gone.
        return false;
    }

    /// <summary>The way from a cell toward a point, the longer leg first, never into a wall.</summary>
    static string Toward(Vector2 from, Vector2 to)
    {
        Vector2 d = to - from;
        string horizontal = d.x > 0 ? "right" : "left", vertical = d.y > 0 ? "up" : "down";
        // Equal legs give the vertical way, and d.x of 0 counts as left. For example, from (10,
        // -1) toward (11, 5), d is (1, 6), so the way is up.
        string way = Mathf.Abs(d.x) > Mathf.Abs(d.y) ? horizontal : vertical;
        // These bounds match InGrid. Up from y = -1 or down from y = -18 would leave the grid, so
        // the horizontal leg is taken; the example above returns right.
        if ((way == "up" && from.y >= -1) || (way == "down" && from.y <= -18))
            return horizontal;
        if ((way == "right" && from.x >= 19) || (way == "left" && from.x <= 1))
            return vertical;
        return way;
    }

    /// <summary>The way toward a point, or where an enemy is near that way's next cell, the way with the most room from the enemies; never into a wall.</summary>
    static string Way(Vector2 from, Vector2 to)
    {
        EnemyScript[] enemies = Object.FindObjectsOfType<EnemyScript>();
        // A cell's room is its distance to the nearest enemy, measured to both the enemy's
        // position and its next grid point. With no enemies every cell gets 99, so the direct way
        // is always kept.
        Func<Vector2, float> room = cell => enemies.Select(e => Mathf.Min((cell - e.nextGridPoint).magnitude, (cell - (Vector2)e.transform.position).magnitude)).DefaultIfEmpty(99f).Min();
        string way = Toward(from, to);
        // 2.5 units of room keeps the direct way. An enemy heading into that next cell gives room
        // 0, so the fallback runs.
        if (room(from + Step(way)) >= 2.5f)
            return way;
        // The fallback takes the in-grid neighbour farthest from all enemies. OrderByDescending is
        // stable, so ties go to the earliest of up, down, left, right.
        return new[] { "up", "down", "left", "right" }.Where(w => InGrid(from + Step(w))).OrderByDescending(w => room(from + Step(w))).First();
    }

    static Vector2 Step(string way)
    {
        // Any string other than up, down or left maps to right.
        return way == "up" ? new Vector2(0, 1) : way == "down" ? new Vector2(0, -1) : way == "left" ? new Vector2(-1, 0) : new Vector2(1, 0);
    }

    static bool InGrid(Vector2 cell)
    {
        // Rows run into negative y: the top row is -1 and the bottom row is -18.
        return cell.x >= 1 && cell.x <= 19 && cell.y <= -1 && cell.y >= -18;
    }

    /// <summary>Steers the leader toward the point, dodging enemies, until done holds; false when the game stops first (not for a boss scene).</summary>
    static bool Steer(GameRun game, Func<Vector2> target, Func<bool> done)
    {
        // 4000 steps of 6 frames bound each call.
        for (int step = 0; step < 4000; step++)
        {
            // done is tested before the pause check, so a condition met just as the game stops
            // still counts as success. The boss tests rely on this when done is isGamePaused
            // itself.
            if (done())
                return true;
            // Summoning a boss pauses the game too, and that pause keeps the loop going.
            if (GameManagerScript.isGamePaused && !BossScript.isBossBeingSummoned)
                return false;
            // target is re-read every step, so a moving boss or the next charge point is followed.
            game.Do("swipe " + Way(GamePlay.CurrentLeaderScript.nextGridPoint, target()) + "\nframes 6");
        }
        return false;
    }

    /// <summary>The ally waiting to be picked up, else the middle of the grid.</summary>
    static Vector2 FreeAlly()
    {
        // A follower that is not yet following is one still waiting on the board.
        FollowerScript free = Object.FindObjectsOfType<FollowerScript>().FirstOrDefault(f => !f.isFollowing);
        // (10, -10) keeps the leader near the middle until the next ally appears.
        return free != null ? (Vector2)free.transform.position : new Vector2(10, -10);
    }

    /// <summary>The charge point to take next, if a chain is out.</summary>
    static ChargePointScript ActivePoint()
    {
        // Null when no point is active, which the boss tests use to tell that a chain is fully
        // charged.
        return Object.FindObjectsOfType<ChargePointScript>().FirstOrDefault(p => p.isActive);
    }

    [Fact]
    public void TheMapOpensOnItsOverviewAndTheStageShowsItsMissionCharacterAndAutoBomb()
    {
        using (var game = OpenStageMap())
        {
            string shown = game.Show();
            Assert.Contains("StageScreenUIController [Stage.Main]", shown);
            Assert.Contains("selector currentSelector: Overview", shown);
            Assert.Contains("OverviewAreaText: Area 1", shown);

            // Two bombs and Ben are given first, so the selection shows a bomb count and has a
            // second character to swipe to.
            Status.AdjustUserItem(ShopItemListAsset.ItemIDEnum.BOM, 2);
            Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.BEN);
            shown = game.Do("click Stage1\nframes 30\nshow");
            Assert.Contains("selector currentSelector: StartGame", shown);
            Assert.Contains("StartGameMissionText: Rescue 3 villagers!", shown);
            Assert.Contains("StartGameTrophy1Text: Time ００：１５", shown);
            Assert.Contains("CharacterSelectionBomRemainingText: x2", shown);
            Assert.Contains("selector characterSelectionBOMIconSelector: OFF", shown);

            // The bomb toggle flips the icon and marks the item for automatic use in the status.
            shown = game.Do("click BomButton\nshow");
            Assert.Contains("selector characterSelectionBOMIconSelector: ON", shown);
            Assert.True(Status.IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum.BOM));

            shown = game.Do("click CharacterSelectButton\nframes 2\nswipe left\nframes 2\nshow");
            Assert.Contains("StartGameCharacterNameText: Ben", shown);

            game.Do("click StartButton\nframes 30");
            // Starting stores the selected character as the main one. The first play then opens
            // the tutorial, and closing it brings up the countdown at 4.
            Assert.Equal(CharacterAssetManager.CharacterNameEnum.BEN, Status.GetMainCharacter());
            Assert.Contains("TutorialPopUpUIController [Stage.TutorialPopUp]", game.Show());
            game.Do("back\nframes 30");
            Assert.Contains("selector countSelector: 4", game.Show());
            Assert.Contains("bgm: bgm_area01", game.Do("wait 4\nshow"));
        }
    }
    [Fact]
    public void ReachingTheAlliesClearsTheStageAndStoresItsTrophiesCoinsAndRewardCharacter()
    {
        string save_folder;
        using (var game = OpenStageMap())
        {
            save_folder = game.SaveFolder;
            // Coins are taken before play so the reward is checked as a difference.
            int coins = Status.GetCurrentCoin();
            StartFirstStage(game);
            Assert.Contains("RemainingCharacterText: あと03", game.Show());
            CollectAllies(game);
            // wait 6 lets the clear sequence finish before the result screen is read.
            string shown = game.Do("wait 6\nshow");
            Assert.Contains("selector currentSelector: GameClear", shown);
            Assert.Contains("GameClearCoinReward: 5", shown);
            Assert.Contains("selector GameClearTrophy1: A", shown);
            Assert.Contains("selector GameClearTrophy2: B", shown);
            Assert.Contains("selector GameClearTrophy3: C", shown);
            Assert.Contains("CharacterDetailPopUpUIController [Stage.CharacterDetailPopUp]", shown);
            Assert.Contains("uiTitle: Ben", shown);
            Assert.Equal(coins + 5, Status.GetCurrentCoin());
            // Back closes the character pop-up, and the next-stage button opens the start screen
            // on stage 2.
            Assert.Contains("StartGameStageText: 2", game.Do("back\nclick NextStageButton\nframes 30\nshow"));
            game.Do("quit");
        }
        using (var game = OpenStageMap(save_folder))
        {
            // The reopened save must hold the clear: Ben owned and marked NEW in the collection,
            // all three trophies, and CurrentStage advanced to 1.
            Assert.Contains((int)CharacterAssetManager.CharacterNameEnum.BEN, Status.UserCharacterList);
            Assert.Equal((int)CharacterCollectionScreenUIListItem.BookStatusEnum.NEW, Status.CharacterCollectionBookStatus[(int)CharacterAssetManager.CharacterNameEnum.BEN]);
            Assert.Equal(new[] { 1, 2, 3 }, Status.GetStageClearData(0, 0).TrophyList);
            Assert.Equal(1, Status.CurrentStage);
            Assert.Contains("selector GameStartTrophy1: A", game.Do("click Stage1\nframes 30\nshow"));
        }
    }

    [Fact]
    public void SteeringIntoAnEnemyEndsTheGameAndGoesBackToCharacterSelection()
    {
        using (var game = OpenStageMap())
        {
            StartFirstStage(game);
            // ChaseEnemy succeeds here through a pause, with an enemy within one unit of the
            // leader.
            Assert.True(ChaseEnemy(game));
            Assert.True(GameManagerScript.isGamePaused);
            Assert.True(Object.FindObjectsOfType<EnemyScript>().Any(e => (e.transform.position - GamePlay.CurrentLeaderScript.transform.position).magnitude < 1f));
            // A touch after the game over returns to selection for the same stage, and no trophy
            // is recorded.
            string shown = game.Do("wait 1\ntouch\nframes 30\nshow");
            Assert.Contains("selector currentSelector: StartGame", shown);
            Assert.Contains("StartGameStageText: 1", shown);
            Assert.DoesNotContain("GamePlayHudUIUIController [Stage.GamePlayHudUI]", shown);
            Assert.Equal(0, Status.GetStageClearData(0, 0).TrophyList.Sum());
        }
    }

    [Fact]
    public void AnOwnedAutoBombIsUsedOnTheEnemyAndCounted()
    {
        using (var game = OpenStageMap())
        {
            Status.AdjustUserItem(ShopItemListAsset.ItemIDEnum.BOM, 1);
            // One bomb is toggled on before the start. Meeting the enemy uses it instead of ending
            // play, leaving no bombs and one item counted.
            game.Do("click Stage1\nframes 30\nclick BomButton");
            game.Do("click StartButton\nframes 30\nback\nframes 30\nwait 4");
            Assert.True(ChaseEnemy(game));
            Assert.False(GameManagerScript.isGamePaused);
            Assert.Equal(0, Status.GetCurrentBom());
            Assert.Equal(1, GameManagerScript.shieldAchievementValues.itemsUsed);
        }
    }
    [Fact]
    public void AnOwnedAutoPotionIsUsedOnTheWallAndCounted()
    {
        using (var game = OpenStageMap())
        {
            Status.AdjustUserItem(ShopItemListAsset.ItemIDEnum.POTION, 1);
            game.Do("click Stage1\nframes 30\nclick PotionButton\nclick StartButton\nframes 30\nback\nframes 30\nwait 4");
            // A left swipe from the start runs into the wall, where the toggled potion is used and
            // the party becomes invincible.
            game.Do("swipe left\nwait 4");
            Assert.False(GameManagerScript.isGamePaused);
            Assert.Equal(0, Status.GetCurrentPotion());
            Assert.Equal(1, GameManagerScript.shieldAchievementValues.itemsUsed);
            Assert.True(PartyMemberScript.isPartyInvincible);
        }
    }

    [Fact]
    public void AnItemDueWhileThePotionTakesTheLeaderPastTheWallIsSkippedAndTheNextOneComes()
    {
        using (var game = OpenStageMap())
        {
            Status.AdjustUserItem(ShopItemListAsset.ItemIDEnum.POTION, 1);
            game.Do("click Stage1\nframes 30\nclick PotionButton\nclick StartButton\nframes 30\nback\nframes 30");
            // The first item is due 10 s after the start, not counting the countdown's pause.
            float due = Time.time + 10f;
            game.Do("wait 4");
            LeaderScript leader = GamePlay.CurrentLeaderScript;
            // Steers at the middle and stops when just enough time is left to run up from the
            // leader's row to y = 2, half a second before the item is due. (2 - y) / speed is that
            // run's time. With y = -10 and speed 4 it is 3 s, so the stop comes at due - 3.5.
            Assert.True(Steer(game, () => new Vector2(10, -10), () => Time.time >= due - 0.5f - (2 - leader.nextGridPoint.y) / leader.movementSpeed));
            game.Do("swipe up");
            while (Time.time < due + 0.1f)
                game.Do("frames 1");
            // At due time the leader must be at y 2 or above, outside the grid, and still
            // invincible.
            Assert.True(leader.nextGridPoint.y >= 2 && PartyMemberScript.isPartyInvincible);

            Transform pool = SingletonNode<PoolingManagerScript>.Instance.transform;
            game.Do("swipe down");
            // An ItemScript parented to the pooling manager's transform is the sign looked for.
            // The steer gives up 16 s after due time, and the item is asserted anyway.
            Assert.True(Steer(game, () => new Vector2(10, -10), () => Time.time > due + 16f || Object.FindObjectsOfType<ItemScript>().Any(i => i.transform.parent == pool)));
            Assert.Contains(Object.FindObjectsOfType<ItemScript>(), i => i.transform.parent == pool);
        }
    }

    [Fact]
    public void AnAllyLostToAnEnemySlowsThePartyBackDown()
    {
        using (var game = OpenStageMap())
        {
            StartFirstStage(game);
            LeaderScript leader = GamePlay.CurrentLeaderScript;
            Animator animator = leader.GetComponent<Animator>();
            // Speeds are taken before any ally joins.
            float speed = leader.movementSpeed, animator_speed = animator.speed;
            FollowerScript follower = null;
            EnemyScript enemy = null;
            Assert.True(Steer(game, FreeAlly, () => (follower = Object.FindObjectsOfType<FollowerScript>().FirstOrDefault(f => f.isFollowing)) != null));
            // Picking up the first ally speeds up the leader's animator.
            Assert.True(animator.speed > animator_speed);
            // Waits until an enemy is out with its collider enabled and the follower's collider is
            // enabled too, so the moved enemy registers a hit.
            Assert.True(Steer(game, () => new Vector2(10, -10), () => (enemy = Object.FindObjectOfType<EnemyScript>()) != null && enemy.collider2D.enabled && follower.collider2D.enabled));

            // The enemy runs into the ally at the party's tail.
            enemy.transform.position = follower.transform.position;
            game.Do("frames 2");
            Assert.False(follower.gameObject.activeSelf);
            // The lost ally goes back to the spawner's count, so 3 remain again.
            Assert.Equal(3, Remaining);
            // Both speeds return to their starting values, compared to 3 decimals.
            Assert.Equal(speed, leader.movementSpeed, 3);
            Assert.Equal(animator_speed, animator.speed, 3);
        }
    }

    [Fact]
    public void TryAgainReplaysTheClearedStageAndBackRetiresToTheMap()
    {
        using (var game = OpenStageMap())
        {
            StartFirstStage(game);
            CollectAllies(game);
            // After the clear, back and try again restart stage ID 0 with its three allies, its
            // music and play running.
            string shown = game.Do("wait 6\nback\nclick TryAgainButton\nframes 30\nshow");
            Assert.Equal(0, SingletonNode<GamePlayManager>.Instance.CurrentSelectedStageID);
            Assert.Contains("RemainingCharacterText: あと03", shown);
            Assert.Contains("bgm: bgm_area01", shown);
            Assert.False(GameManagerScript.isGamePaused);
            CollectAllies(game);
            // After the second clear, back alone leaves for the map overview.
            shown = game.Do("wait 6\nback\nframes 30\nshow");
            Assert.Contains("selector currentSelector: Overview", shown);
        }
    }

    [Fact]
    public void PauseResumesAfterACountdownOpensOptionsAndLeavesForTheMap()
    {
        using (var game = OpenStageMap())
        {
            StartFirstStage(game);
            // Taken before pausing, to show the leader does not move while the pause pop-up is up.
            Vector3 at = GamePlay.CurrentLeaderScript.transform.position;
            string shown = game.Do("call GamePlayHudUIUIEvent.PauseButtonClick\nwait 1\nshow");
            Assert.Contains("PausePopUpUIController [Stage.PausePopUp]", shown);
            Assert.Contains("areaLabel: Area 1", shown);
            Assert.Contains("stageLabel: STAGE1", shown);
            Assert.Equal(at, GamePlay.CurrentLeaderScript.transform.position);
            Assert.Contains("SettingsPopUpUIController [Stage.OptionPopUp]", game.Do("click OptionBtn\nframes 5\nshow"));
            Assert.Contains("PausePopUpUIController [Stage.PausePopUp]", game.Do("back\nframes 5\nshow"));
            // Resume does not unpause at once. It reruns the countdown from 4, and the game stays
            // paused until it ends.
            Assert.Contains("selector countSelector: 4", game.Do("click ResumeBtn\nframes 5\nshow"));
            Assert.True(GameManagerScript.isGamePaused);
            game.Do("wait 4");
            Assert.False(GameManagerScript.isGamePaused);
            shown = game.Do("call GamePlayHudUIUIEvent.PauseButtonClick\nframes 5\nclick ToStageBtn\nframes 30\nshow");
            Assert.Contains("selector currentSelector: Overview", shown);
            Assert.DoesNotContain("GamePlayHudUIUIController [Stage.GamePlayHudUI]", shown);
        }
    }

    [Fact]
    public void TheKingSlimeComesAfterTheLastAllyBouncesTheLeaderUntilItsChainIsChargedThenFallsToTheAreasClear()
    {
        using (var game = OpenStageMap())
        {
            // Authenticated so the clear's achievement unlock can be checked in the output.
            PlayGameServices.authenticate();
            // CurrentStage 5 opens Stage6, where the King Slime comes once the allies are
            // collected.
            Status.CurrentStage = 5;
            game.Do("click Stage6\nframes 30\nclick StartButton\nframes 30\nback\nframes 30\nwait 4");
            Assert.True(Steer(game, FreeAlly, () => Remaining == 0));
            KingSlimeScript boss = Object.FindObjectOfType<KingSlimeScript>();
            // The boss intro shows its background and pauses play. Back and wait 4 then bring the
            // boss music and resume play.
            Assert.True(game.Do("wait 9\nshow").Contains("sprite targetBackground: boss_1") && GameManagerScript.isGamePaused);
            Assert.Contains("bgm: bgm_last_stage_boss", game.Do("back\nwait 4\nshow"));
            Assert.False(GameManagerScript.isGamePaused);
            Assert.Equal(3, Object.FindObjectsOfType<ChargePointScript>().Length);

            // The boss is steered into until its barrier flag is set. Then each active charge
            // point is run over until none is left, and then the boss is hit until the game stops.
            Assert.True(Steer(game, () => boss.transform.position, () => boss.GetComponent<Animator>().GetBool("isBarrierActivated")));
            Assert.False(GameManagerScript.isGamePaused);
            Assert.True(Steer(game, () => ActivePoint().transform.position, () => ActivePoint() == null));
            Assert.True(Steer(game, () => boss.transform.position, () => GameManagerScript.isGamePaused));
            string shown = game.Do("wait 8\nshow");
            Assert.True(boss.GetComponent<Animator>().GetBool("isDead"));
            Assert.Contains("PlayGameServices: unlockAchievement clear_area1", shown);
            Assert.Contains("selector currentSelector: GameClear", shown);
            Assert.Contains("GameClearCoinReward: 30", shown);
            Assert.Contains("selector GameClearTrophy1: A", shown);
            // The boss clear moves progress on to area 1, stage 0.
            Assert.Equal(1, Status.CurrentArea);
            Assert.Equal(0, Status.CurrentStage);
        }
    }

    [Fact]
    public void TheDemonLordTransformsLosesItsFourBarriersToTheirChainsAndItsCreditsEndInTheClear()
    {
        string save_folder;
        using (var game = OpenStageMap())
        {
            save_folder = game.SaveFolder;
            PlayGameServices.authenticate();
            // Area 8 and stage 6 open Area9's Stage7, just as stage 5 opened Stage6.
            Status.CurrentArea = 8;
            Status.CurrentStage = 6;
            game.Do("click Area9\nframes 30\nclick Stage7\nframes 30\nclick StartButton\nframes 30\nback\nframes 30\nwait 4");
            Assert.True(Steer(game, FreeAlly, () => Remaining == 0));
            DemonLordScript boss = Object.FindObjectOfType<DemonLordScript>();
            Animator animator = boss.GetComponent<Animator>();
            Assert.True(BossScript.isBossBeingSummoned);
            // One steer covers every phase. It heads for an active charge point when one is out,
            // else the boss, until the death flag is set.
            Assert.True(Steer(game, () => ActivePoint() != null ? ActivePoint().transform.position : boss.transform.position, () => animator.GetBool("isDead")));
            Assert.True(new[] { "isIceBarrierBroken", "isFireBarrierBroken", "isLightningBarrierBroken", "hasTransformed" }.All(animator.GetBool));
            Assert.Equal(DemonLordScript.BossPhases.ENERGY_PHASE, boss.currentBossPhase);

            // After the death the HUD is gone within 3.5 s and the My Page music plays. The world
            // map music follows, and a touch 10 s later reaches the clear screen.
            Assert.DoesNotContain("[Stage.GamePlayHudUI]", game.Do("wait 3.5\nshow"));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "bgm_mypage");
            Assert.Contains("bgm: bgm_world_map", game.Do("wait 6\nshow"));
            string shown = game.Do("wait 10\ntouch\nframes 30\nshow");
            Assert.Contains("PlayGameServices: unlockAchievement clear_area9", shown);
            Assert.Contains("gameClearQuestionLabel: Play this stage again?", shown);
            game.Do("quit");
        }
        using (var game = OpenStageMap(save_folder))
        {
            // The reopened save must record the game as completed.
            Assert.True(Status.IsGameCompleted);
        }
    }

    [Fact]
    public void EachIceAttackOfTheDemonLordSounds()
    {
        using (var game = OpenStageMap())
        {
            Status.CurrentArea = 8;
            Status.CurrentStage = 6;
            game.Do("click Area9\nframes 30\nclick Stage7\nframes 30\nclick StartButton\nframes 30\nback\nframes 30\nwait 4");
            // The first ice attack object, watched for turning active.
            GameObject ice = ((LeaderBossScript)GamePlay.CurrentLeaderScript).bossScript.iceAttackPrefabs[0];
            int attacks = 0, sounded = 0;
            bool was_out = false;
            Assert.True(Steer(game, FreeAlly, () =>
            {
                // An attack is counted on each rising edge of activeSelf, and the ice sounds
                // playing are counted at that moment. was_out stops one attack from being counted
                // on every frame it stays out.
                if (ice.activeSelf && !was_out)
                {
                    attacks++;
                    sounded += Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying && a.clip.name == "se_last_boss_ice");
                }
                was_out = ice.activeSelf;
                return attacks == 2;
            }));
            // The two attacks together must have had exactly two ice sounds playing as they
            // appeared.
            Assert.Equal(2, sounded);
        }
    }

    [Fact]
    public void TheFinalStageLeavesCharacterOneOutOfTheSelectionAndStartsWithTheMainCharacterShown()
    {
        using (var game = OpenStageMap())
        {
            Status.CurrentArea = 8;
            Status.CurrentStage = 6;
            // Three characters are owned and Riza is set as main. The final stage's selection
            // shows Riza, and starting keeps her as main.
            Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.MEISA);
            Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.RIZA);
            Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.BEN);
            Status.SetMainCharacter(CharacterAssetManager.CharacterNameEnum.RIZA);
            Assert.Contains("StartGameCharacterNameText: Riza", game.Do("click Area9\nframes 30\nclick Stage7\nframes 30\nshow"));
            game.Do("click StartButton\nframes 30");
            Assert.Equal(CharacterAssetManager.CharacterNameEnum.RIZA, Status.GetMainCharacter());
        }
    }

    [Fact]
    public void AnIceSpikeDestroysTheEnemyOnItsCellAndAPooledEffectIsReusedAfterItsClip()
    {
        using (var game = OpenStageMap())
        {
            Status.CurrentArea = 8;
            Status.CurrentStage = 6;
            game.Do("click Area9\nframes 30\nclick Stage7\nframes 30\nclick StartButton\nframes 30\nback\nframes 30\nwait 4");
            EnemyScript enemy = null;
            Assert.True(Steer(game, FreeAlly, () => (enemy = Object.FindObjectOfType<EnemyScript>()) != null && enemy.GetComponent<Collider2D>().enabled));
            GameObject ice = ((LeaderBossScript)GamePlay.CurrentLeaderScript).bossScript.iceAttackPrefabs[0];
            // The ice attack is placed on the enemy's position and activated directly instead of
            // being waited for.
            ice.transform.position = enemy.transform.position;
            ice.SetActive(true);
            game.Do("frames 2");
            Assert.False(enemy.gameObject.activeSelf);
            // The destroyed enemy is deactivated and detached from its parent.
            Assert.Null(enemy.transform.parent);

            PoolingManagerScript pool = SingletonNode<PoolingManagerScript>.Instance;
            // A smack effect taken from the pool is inactive once 1 s has passed, and the next
            // request for the same name returns the same object.
            GameObject smack = pool.InstantiatePooledObject("smack_effect", PoolingManagerScript.ObjectType.EFFECT_OBJECT, Vector3.zero);
            game.Do("wait 1");
            Assert.False(smack.activeSelf);
            Assert.Same(smack, pool.InstantiatePooledObject("smack_effect", PoolingManagerScript.ObjectType.EFFECT_OBJECT, Vector3.zero));
        }
    }

    [Fact]
    public void APickedUpItemLeavesTheBoardAndTheNextStagesItemIsPickedUpToo()
    {
        using (var game = OpenStageMap())
        {
            StartFirstStage(game);
            // The pickup's effect starts at once while the item stays active. A second later it is
            // inactive and unparented.
            ItemScript first = PickUpItem(game);
            Assert.True(PartyMemberScript.isPartyInvincible);
            Assert.True(first.gameObject.activeSelf);
            game.Do("wait 1");
            Assert.False(first.gameObject.activeSelf);
            Assert.Null(first.transform.parent);

            // Leaves through the pause menu and starts stage 1 again, this time with no tutorial
            // to close.
            game.Do("call GamePlayHudUIUIEvent.PauseButtonClick\nframes 5\nclick ToStageBtn\nframes 30\nclick Stage1\nframes 30\nclick StartButton\nframes 30\nwait 4");
            Assert.False(PartyMemberScript.isPartyInvincible);
            // Invincibility is off at the new start, and the first item picked up is the same
            // object.
            Assert.Same(first, PickUpItem(game));
            Assert.True(PartyMemberScript.isPartyInvincible);
        }
    }

    /// <summary>Steers onto the first item on the board that can be picked up, and returns it once picked up.</summary>
    static ItemScript PickUpItem(GameRun game)
    {
        ItemScript item = null;
        // The target is the middle until an item with an enabled collider is found; that same item
        // is then followed.
        Assert.True(Steer(game, () => item != null ? (Vector2)item.transform.position : new Vector2(10, -10), () =>
        {
            item = item ?? Object.FindObjectsOfType<ItemScript>().FirstOrDefault(i => i.collider2D.enabled);
            // The found item's collider turning off means the leader has picked it up.
            return item != null && !item.collider2D.enabled;
        }));
        return item;
    }

    [Fact]
    public void BackOnTheMapReturnsToMyPage()
    {
        using (var game = new GameRun())
        {
            game.Do("frames 600");
            SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage");
            // 200 frames on the map, then back returns to My Page with its music.
            string shown = game.Do("frames 30\nclick ToStageButton\nframes 200\nback\nframes 30\nshow");
            Assert.Contains("MyPageScreenUIController [MyPage.Main]", shown);
            Assert.Contains("bgm: bgm_mypage", shown);
        }
    }

    [Fact]
    public void ALockedStageTakesNoTap()
    {
        using (var game = OpenStageMap())
        {
            // On a fresh save Stage2 and Area2 are locked, so both taps leave the overview up and
            // Area 2 never shows.
            Assert.Contains("selector currentSelector: Overview", game.Do("click Stage2\nframes 30\nshow"));
            Assert.Contains("selector currentSelector: Overview", game.Do("click Area2\nframes 30\nshow"));
            Assert.DoesNotContain("OverviewAreaText: Area 2", game.Show());
        }
    }

    [Fact]
    public void AStageKeepsItsBestTimeAndEveryTrophyAndTheSaveDataCarriesThem()
    {
        using (var game = OpenStageMap())
        {
            // Two clears of stage (0, 0). The best time stays at the lower 12, and the trophies
            // merge slot by slot: {1,0,3} and {0,2,0} give {1,2,3}.
            Status.SetStageClearData(0, 0, new UserStatusManager.StageClearData { BestTime = 12f, TrophyList = new[] { 1, 0, 3 } });
            Status.SetStageClearData(0, 0, new UserStatusManager.StageClearData { BestTime = 20f, TrophyList = new[] { 0, 2, 0 } });
            Status.SetStageClearData(0, 1, new UserStatusManager.StageClearData { BestTime = 8f, TrophyList = new[] { 0, 0, 0 } });
            Assert.Equal(12f, Status.GetStageClearData(0, 0).BestTime);
            Assert.Equal(new[] { 1, 2, 3 }, Status.GetStageClearData(0, 0).TrophyList);
            // The (0, 1) clear was set last, and it is what the last played stage returns.
            Assert.Equal(8f, Status.GetLastPlayedStageClearData().BestTime);
            // A stage never cleared reads back with all-zero trophies.
            Assert.Equal(0, Status.GetStageClearData(0, 2).TrophyList.Sum());
            // Totals: up to (0, 0) only 12 is counted. Up to (2, 6) it is 12 + 8 = 20, with
            // uncleared stages adding nothing.
            Assert.Equal(12f, Status.GetTotalBestTimeUntilNow(0, 0));
            Assert.Equal(20f, Status.GetTotalBestTimeUntilNow(2, 6));
            Assert.False(Status.IsGameCompleted);

            // Export, then overwrite the trophy save key with an empty list, then import. The
            // trophies and the total of 20 up to the last stage come back from the JSON.
            string exported = SingletonNode<DataStorageManager>.Instance.ExportData();
            SingletonNode<DataStorageManager>.Instance.Save(UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString(), new System.Collections.Generic.List<UserStatusManager.StageClearData>());
            SingletonNode<DataStorageManager>.Instance.ImportDataFromJSON(exported);
            Assert.Equal(new[] { 1, 2, 3 }, Status.GetStageClearData(0, 0).TrophyList);
            Assert.Equal(20f, Status.GetTotalBestTimeUntilNow(8, 6));
        }
    }
}
