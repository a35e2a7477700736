// The stage prefabs of GamePlayManager's area and stage list, built in code: one blank placeholder
// level (the grid with its walls, the leader, as many ally spawn points as the stage's settings give, the enemy
// and item spawners, the camera), on the last stage of areas 1 to 8 with the King Slime and its charge points,
// on the final stage with the Demon Lord, its attacks, its four charge-point chains and the credits; and the
// scene's gameplay objects the levels use (the pool with the ally, enemy, item and effect prefabs, the item
// spawner, the footsteps sound). Animators get their clips and events from data/AnimatorControllers.json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Builds, in code, every stage of the shared GamePlayManager's area lists and the scene
    /// objects that the stages draw on. Build loads the animator data, makes a hidden StagePrefabs
    /// root for the templates, and wires the pool, item spawner and footsteps object. It then
    /// replaces each area's StageList with levels from Level, which adds a King Slime or Demon Lord
    /// setup through Boss, ChargePoints and DemonLord. The static controllers field is filled at
    /// the start of Build, and Controller reads it, so the JSON must be loaded before any template
    /// is made. Non-public fields are written by name through reflection.
    /// </summary>
    public static class StageLevel
    {
        /// <summary>The allies in the spawner's slot order: BEN, RUUKU and TEENA, then the stage rewards by their reward index (area*6+stage)/2+3.</summary>
        static readonly CharacterAssetManager.CharacterNameEnum[] Allies =
        {
            CharacterAssetManager.CharacterNameEnum.BEN, CharacterAssetManager.CharacterNameEnum.RUUKU, CharacterAssetManager.CharacterNameEnum.TEENA,
            CharacterAssetManager.CharacterNameEnum.RIZA, CharacterAssetManager.CharacterNameEnum.MINA, CharacterAssetManager.CharacterNameEnum.CHUGI,
            CharacterAssetManager.CharacterNameEnum.ZOORU, CharacterAssetManager.CharacterNameEnum.KUMI, CharacterAssetManager.CharacterNameEnum.MAMU,
            CharacterAssetManager.CharacterNameEnum.MINTO, CharacterAssetManager.CharacterNameEnum.MOTA, CharacterAssetManager.CharacterNameEnum.KONGU,
            CharacterAssetManager.CharacterNameEnum.REN, CharacterAssetManager.CharacterNameEnum.SAIRESU, CharacterAssetManager.CharacterNameEnum.MAAKU,
            CharacterAssetManager.CharacterNameEnum.REIRA, CharacterAssetManager.CharacterNameEnum.NIINA, CharacterAssetManager.CharacterNameEnum.SARA,
            CharacterAssetManager.CharacterNameEnum.ZEN, CharacterAssetManager.CharacterNameEnum.KEN, CharacterAssetManager.CharacterNameEnum.ZAKKU,
            CharacterAssetManager.CharacterNameEnum.GAASU, CharacterAssetManager.CharacterNameEnum.JYEEN, CharacterAssetManager.CharacterNameEnum.AI,
            CharacterAssetManager.CharacterNameEnum.JIINA, CharacterAssetManager.CharacterNameEnum.AASAA, CharacterAssetManager.CharacterNameEnum.BONII,
            CharacterAssetManager.CharacterNameEnum.RUISU, CharacterAssetManager.CharacterNameEnum.EMII, CharacterAssetManager.CharacterNameEnum.BUSA,
            CharacterAssetManager.CharacterNameEnum.MEISA,
        };

        /// <summary>The leader starts at the bottom of column 10 heading up; the ally spawn points take turns at the top and the bottom of that column.</summary>
        public static readonly Vector2 LeaderStart = new Vector2(10, -16), TopSpawn = new Vector2(10, -5), BottomSpawn = new Vector2(10, -15);

        /// <summary>The bosses stand left of the allies' column; the King Slime's charge points run down column 16, the Demon Lord's chains lie on the four sides.</summary>
        public static readonly Vector2 BossSpot = new Vector2(4, -10);
        /// <summary>
        /// Points are listed top to bottom; ChargePoints links them in this order, so (16,-5) is
        /// the active first point and (16,-15) is the last.
        /// </summary>
        static readonly Vector2[] KingSlimeChain = { new Vector2(16, -5), new Vector2(16, -10), new Vector2(16, -15) };
        /// <summary>
        /// The index selects the attack: 0 ice, 1 fire, 2 lightning, 3 energy, as DemonLord assigns
        /// them. Chain 2 is chain 0 run in the opposite direction.
        /// </summary>
        static readonly Vector2[][] DemonLordChains =
        {
            new[] { new Vector2(16, -5), new Vector2(16, -15) },
            new[] { new Vector2(7, -3), new Vector2(14, -3) },
            new[] { new Vector2(16, -15), new Vector2(16, -5) },
            new[] { new Vector2(14, -17), new Vector2(7, -17) },
        };

        /// <summary>
        /// Instance fields of any visibility. Set adds DeclaredOnly and walks the base types
        /// itself, because GetField does not return private fields declared on a base class.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Root element of AnimatorControllers.json. Build replaces it on each call, and Controller
        /// looks up entries in it by name.
        /// </summary>
        static JsonElement controllers;

        /// <summary>
        /// Only the GamePlayManager and StageSettingsAsset are requested from shared, and each
        /// result is cast to that type. The templates must exist before Level runs, because every
        /// level references them.
        /// </summary>
        public static void Build(GameObject scene, Func<Type, UnityEngine.Object> shared)
        {
            // Effect, Item and Enemy below call Controller, so this load has to come first.
            controllers = SceneData.ReadJson("AnimatorControllers.json");
            GameObject templates = Child(scene, "StagePrefabs");
            // Deactivating the root makes every template and level created under it inactive in
            // the hierarchy. Their components do not run Awake or Update until an active clone is
            // made.
            templates.SetActive(false);

            // The effect is made first because Enemy and every Level store its transform or
            // object.
            GameObject effect = Effect(templates, "effect");
            var allies = new List<GameObject>();
            // The Allies order becomes the follower prefab order. The same list is passed to the
            // pool and to each level's ally spawner.
            foreach (CharacterAssetManager.CharacterNameEnum name in Allies) allies.Add(Ally(templates, name));
            GameObject bomb = Item<BombScript>(templates, "bomb");
            GameObject potion = Item<PotionScript>(templates, "potion");
            GameObject enemy = Enemy(templates, effect);

            GameObject pool_object = Child(scene, "PoolingManager");
            PoolingManagerScript pool = pool_object.AddComponent<PoolingManagerScript>();
            pool.followerPrefabs = allies.ToArray();
            pool.enemyPrefabs = new[] { enemy };
            // The pool's effect prefabs are the basic effect at index 0 and smack_effect at index
            // 1. Both share the Effect controller.
            pool.effectPrefabs = new[] { effect, Effect(templates, "smack_effect") };
            pool.itemPrefabs = new[] { bomb, potion };

            ItemSpawnerScript item_spawner = Child(scene, "ItemSpawner").AddComponent<ItemSpawnerScript>();
            // These are the same bomb and potion objects the pool holds, so pooled and spawned
            // items come from one template each.
            item_spawner.spawnableItems = new[] { bomb, potion };
            item_spawner.minTimeUntilNextSpawn = 10f;
            item_spawner.maxTimeUntilNextSpawn = 15f;
            // Left disabled; once something enables it, items appear every 10 to 15 seconds.
            item_spawner.enabled = false;

            GameObject footsteps = Child(scene, "GamePlaySound");
            footsteps.AddComponent<AudioSource>().loop = true;
            footsteps.AddComponent<GamePlaySoundData>();

            GamePlayManager manager = (GamePlayManager)shared(typeof(GamePlayManager));
            manager.CurrentActiveGamePlay = null;
            StageSettingsAsset settings = (StageSettingsAsset)shared(typeof(StageSettingsAsset));
            // AreaList may be non-public, so it is read by reflection. If the name is absent,
            // GetField returns null and GetValue throws a NullReferenceException.
            var areas = (List<GamePlayManager.AreaData>)typeof(GamePlayManager).GetField("AreaList", Fields).GetValue(manager);
            for (int area = 0; area < areas.Count; area++)
            {
                // Any stages already in the list are discarded; each area is rebuilt from scratch.
                areas[area].StageList = new List<GamePlay>();
                // Stages are counted until the settings return null for a stage index. An area
                // with no data at stage 0 ends up with an empty list.
                for (int stage = 0; settings.GetMissionParameterData(area, stage) != null; stage++)
                    areas[area].StageList.Add(Level(templates, area, stage, settings.GetMissionParameterData(area, stage).NumberOfAllies, allies, effect, enemy));
            }
        }

        static GamePlay Level(GameObject templates, int area, int stage, int number_of_allies, List<GameObject> allies, GameObject effect, GameObject enemy)
        {
            // Area index 8, stage index 6 is the level named Stage9-7. Only that level gets the
            // Demon Lord and a LeaderBossScript.
            bool final_stage = area == 8 && stage == 6;
            // Names are 1-based, so area 0 and stage 0 give "Stage1-1".
            GameObject level = Child(templates, string.Format("Stage{0}-{1}", area + 1, stage + 1));
            GamePlay game_play = level.AddComponent<GamePlay>();

            GameObject manager_object = Child(level, "GameManager");
            GameManagerScript manager = manager_object.AddComponent<GameManagerScript>();
            // The grid is 19 by 18 cells, which matches the walls built below.
            manager.gridSizeX = 19;
            manager.gridSizeY = 18;
            EnemySpawnerScript enemy_spawner = manager_object.AddComponent<EnemySpawnerScript>();
            // At most two slimes at once. The first spawn comes after 8 seconds, then every 6 to
            // 10 seconds.
            enemy_spawner.maxNumberOfEnemies = 2;
            enemy_spawner.spawnerStartTime = 8f;
            enemy_spawner.minTimeUntilNextSpawn = 6f;
            enemy_spawner.maxTimeUntilNextSpawn = 10f;
            enemy_spawner.isSpawning = true;
            enemy_spawner.spawnEffect = effect.transform;
            // EnemySpawnInfo is a non-public nested type, so it is created with Activator and its
            // fields are set by name. Its single entry has probability 1, so every spawn is the
            // slime template.
            Type info_type = typeof(EnemySpawnerScript).GetNestedType("EnemySpawnInfo", BindingFlags.NonPublic);
            object info = Activator.CreateInstance(info_type);
            info_type.GetField("enemyPrefab").SetValue(info, enemy);
            info_type.GetField("spawnProbability").SetValue(info, 1f);
            Array infos = Array.CreateInstance(info_type, 1);
            infos.SetValue(info, 0);
            // Array.CreateInstance yields an array of the nested type itself, which the
            // stageEnemies field needs. An object[] would not be assignable.
            typeof(EnemySpawnerScript).GetField("stageEnemies", Fields).SetValue(enemy_spawner, infos);

            // The walls around the grid's 19 x 18 cells (x 1..19, y -1..-18), on the arena layer.
            GameObject walls = Child(level, "Walls");
            // Top and bottom walls are 21 wide and span x -0.5 to 20.5. Side walls are 20 tall and
            // span y 0.5 to -19.5, so the corners overlap and no gap is left.
            Wall(walls, new Vector2(10, 0), new Vector2(21, 1));
            Wall(walls, new Vector2(10, -19), new Vector2(21, 1));
            Wall(walls, new Vector2(0, -9.5f), new Vector2(1, 20));
            Wall(walls, new Vector2(20, -9.5f), new Vector2(1, 20));

            GameObject spawn_points = Child(level, "SpawnPoints");
            // One point per ally in the stage settings; a value of 0 gives the spawner an empty
            // array.
            var points = new Transform[number_of_allies];
            for (int i = 0; i < number_of_allies; i++)
            {
                points[i] = Child(spawn_points, "SpawnPoint" + (i + 1)).transform;
                // Even indices go to the top and odd ones to the bottom. With 3 allies,
                // SpawnPoint1 and SpawnPoint3 sit at (10,-5) and SpawnPoint2 at (10,-15).
                points[i].position = i % 2 == 0 ? TopSpawn : BottomSpawn;
            }

            GameObject leader_object = Body(level, "Leader", "Leader", LeaderStart);
            SpriteRenderer force_field = Child(leader_object, "force_field").AddComponent<SpriteRenderer>();
            BombScript auto_bomb = Child(leader_object, "auto_bomb").AddComponent<BombScript>();
            ItemParts(auto_bomb);
            auto_bomb.gameObject.SetActive(false);
            PotionScript auto_potion = Child(leader_object, "auto_potion").AddComponent<PotionScript>();
            ItemParts(auto_potion);
            auto_potion.gameObject.SetActive(false);
            CGAnimCharacterSwitcher switcher = leader_object.AddComponent<CGAnimCharacterSwitcher>();
            // The final stage needs the LeaderBossScript subtype, because the DemonLord call casts
            // this leader to it.
            LeaderScript leader = final_stage ? leader_object.AddComponent<LeaderBossScript>() : leader_object.AddComponent<LeaderScript>();
            leader.movementSpeed = 3f;
            leader.forceFieldSprite = force_field;
            // Set reaches fields that may be private or declared on a base class. It throws if a
            // name is not found.
            Set(leader, "effect", effect.transform);
            Set(leader, "cgAnimCharacterSwitcher", switcher);
            Set(leader, "automaticBombScript", auto_bomb);
            Set(leader, "automaticPotionScript", auto_potion);
            Set(leader, "bombSpawnProbability", 0.5f);
            Set(leader, "potionSpawnProbability", 0.5f);
            AllySpawnerScript ally_spawner = leader_object.AddComponent<AllySpawnerScript>();
            // Spawned allies become children of this level.
            ally_spawner.rootForSpawnedAllies = level.transform;
            ally_spawner.spawnPositions = points;
            ally_spawner.generalAllies = allies.ToArray();
            ally_spawner.spawnEffect = effect;
            ally_spawner.timeUntilAllySpawns = 1f;

            GameObject camera_object = Child(level, "MainCamera");
            camera_object.tag = "MainCamera";
            // The camera starts over the leader, 10 units back on z, so the sprites at z 0 are in
            // front of it.
            camera_object.transform.position = new Vector3(LeaderStart.x, LeaderStart.y, -10f);
            camera_object.AddComponent<Camera>();
            CameraFollowScript follow = camera_object.AddComponent<CameraFollowScript>();
            follow.target = leader_object.transform;
            // These prefabs are created under the templates root on every Level call, so each
            // level's camera has its own pair.
            follow.arrowPrefab = Child(templates, "arrow");
            follow.partyNotifcationBarPrefab = Child(templates, "party_notification_bar");
            Child(follow.partyNotifcationBarPrefab, "name").AddComponent<SpriteRenderer>();
            follow.missionClearObject = Child(camera_object, "mission_clear").transform;
            follow.missionClearObject.gameObject.SetActive(false);
            follow.gameOverObject = Child(camera_object, "game_over").transform;
            follow.gameOverObject.gameObject.SetActive(false);

            // Stage index 5 of areas 0 to 7, that is Stage1-6 through Stage8-6, gets the King
            // Slime. Area 8's stage 5 does not.
            if (stage == 5 && area < 8)
            {
                manager.isBossSpawnable = true;
                Boss<KingSlimeScript>(level, "KingSlime", manager, camera_object);
                manager.chargePoints = ChargePoints(level, "ChargePoints", KingSlimeChain);
            }
            else if (final_stage)
            {
                // The cast holds only because final_stage chose LeaderBossScript above.
                DemonLord(level, Boss<DemonLordScript>(level, "DemonLord", manager, camera_object), (LeaderBossScript)leader, enemy_spawner);
            }
            return game_play;
        }

        /// <summary>A boss at the boss spot, hidden until it is spawned; its collider waits for its entrance clip.</summary>
        static T Boss<T>(GameObject level, string name, GameManagerScript manager, GameObject camera_object) where T : BossScript
        {
            // The Boss tag lets other code tell the boss apart from the Enemy-tagged slimes.
            GameObject boss = Body(level, name, "Boss", BossSpot);
            boss.GetComponent<BoxCollider2D>().enabled = false;
            boss.GetComponent<Animator>().runtimeAnimatorController = Controller(name);
            T script = boss.AddComponent<T>();
            script.mainCamera = camera_object.GetComponent<Camera>();
            script.gameManagerScript = manager;
            // The boss starts hidden; manager.bossGameObject is the reference used to show it.
            boss.SetActive(false);
            manager.bossGameObject = boss;
            return script;
        }

        /// <summary>A hidden chain of charge points, the first one active, each linked to the next.</summary>
        static GameObject ChargePoints(GameObject level, string name, Vector2[] points)
        {
            GameObject chain = Child(level, name);
            ChargePointScript next = null;
            // The chain is built from last to first so each point's successor already exists. For
            // three points, ChargePoint3 gets no next, ChargePoint2 links to 3, and ChargePoint1
            // links to 2 and is active.
            for (int i = points.Length - 1; i >= 0; i--)
            {
                GameObject point = Body(chain, "ChargePoint" + (i + 1), "ChargePoint", points[i]);
                ChargePointScript script = point.AddComponent<ChargePointScript>();
                script.nextChargePointScript = next;
                script.isActive = i == 0;
                script.spriteRenderer = point.GetComponent<SpriteRenderer>();
                script.animator = point.GetComponent<Animator>();
                script.collider2D = point.GetComponent<BoxCollider2D>();
                // Only the first point's collider is enabled; later points start with theirs off.
                script.collider2D.enabled = script.isActive;
                script.particlesSpriteRenderer = Child(point, "particles").AddComponent<SpriteRenderer>();
                script.minimapIconSpriteRenderer = Child(point, "minimap_icon").AddComponent<SpriteRenderer>();
                script.sparkleEffect = Child(point, "sparkle");
                script.sparkleEffect.SetActive(false);
                next = script;
            }
            // The whole chain is hidden, including the active first point, until something shows
            // it.
            chain.SetActive(false);
            return chain;
        }

        /// <summary>The final stage: the leader calls the Demon Lord when few allies are left; its attacks, chains, the ending's objects and the credits.</summary>
        static void DemonLord(GameObject level, DemonLordScript boss, LeaderBossScript leader, EnemySpawnerScript enemy_spawner)
        {
            // The boss is called once five allies are required, as the leader script counts them.
            leader.alliesRequiredForBossSpawn = 5;
            leader.bossGameObject = boss.gameObject;
            leader.bossScript = boss;
            leader.enemySpawnerScript = enemy_spawner;

            GameObject attacks = Child(level, "Attacks");
            // The three ice spikes are plain grid bodies, so each keeps its half-cell trigger.
            boss.iceAttackPrefabs = new[] { IceAttack(attacks, "ice1"), IceAttack(attacks, "ice2"), IceAttack(attacks, "ice3") };
            boss.fireAttackPrefab = Hidden(attacks, "fire");
            boss.fireAttackPrefab.AddComponent<Animator>().runtimeAnimatorController = Controller("FireAttack");
            boss.fireAttackPrefab.AddComponent<FireAttackScript>();
            boss.lightningAttackPrefabs = new[] { Hidden(attacks, "lightning1"), Hidden(attacks, "lightning2"), Hidden(attacks, "lightning3") };
            boss.energyAttackPrefab = Hidden(attacks, "energy_ball");
            // The energy ball starts at the boss spot and moves toward the leader's transform at
            // speed 1.5.
            boss.energyAttackPrefab.transform.position = BossSpot;
            boss.energyAttackPrefab.AddComponent<Animator>().runtimeAnimatorController = Controller("EnergyAttack");
            EnergyAttackScript energy = boss.energyAttackPrefab.AddComponent<EnergyAttackScript>();
            energy.playerTransform = leader.transform;
            energy.speed = 1.5f;
            // These are children of the boss, so they stay hidden with it.
            boss.iceAttackSpawnAnimationSmall = Hidden(boss.gameObject, "ice_spawn_small");
            boss.iceAttackSpawnAnimationLarge = Hidden(boss.gameObject, "ice_spawn_large");

            boss.chargePointsIce = ChargePoints(level, "ChargePointsIce", DemonLordChains[0]);
            boss.chargePointsFire = ChargePoints(level, "ChargePointsFire", DemonLordChains[1]);
            boss.chargePointsLightning = ChargePoints(level, "ChargePointsLightning", DemonLordChains[2]);
            boss.chargePointsEnergy = ChargePoints(level, "ChargePointsEnergy", DemonLordChains[3]);

            boss.meisaSparkle = Hidden(level, "meisa_sparkle");
            boss.minimapCamera = Child(level, "MinimapCamera");
            boss.creditsObject = Hidden(level, "Credits");
            Animator credits_animator = boss.creditsObject.AddComponent<Animator>();
            credits_animator.runtimeAnimatorController = Controller("Credits");
            credits_animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            // This relies on Boss having already set boss.gameManagerScript before DemonLord runs.
            Set(boss.creditsObject.AddComponent<CreditsScript>(), "gameManagerScript", boss.gameManagerScript);
        }

        /// <summary>An ice spike: a hidden grid body whose trigger hits what stands on its cell.</summary>
        static GameObject IceAttack(GameObject attacks, string name)
        {
            // Placed at the origin; the ice spike's position is set when it is used.
            GameObject ice = Body(attacks, name, "Untagged", Vector2.zero);
            ice.AddComponent<IceAttackScript>();
            ice.SetActive(false);
            return ice;
        }

        /// <summary>A pooled effect, whose clip ends by handing it back to the pool.</summary>
        static GameObject Effect(GameObject templates, string name)
        {
            GameObject effect = Child(templates, name);
            // Every effect shares the Effect controller, but each call builds its own controller
            // object.
            effect.AddComponent<Animator>().runtimeAnimatorController = Controller("Effect");
            effect.AddComponent<DestroyScript>();
            return effect;
        }

        /// <summary>A child object that the prefab held hidden until the code shows it.</summary>
        static GameObject Hidden(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.SetActive(false);
            return go;
        }

        /// <summary>An animator controller of data/AnimatorControllers.json: its clips, named after the state or trigger that plays them, with their events.</summary>
        static RuntimeAnimatorController Controller(string name)
        {
            // Each property under the named entry is one clip, and its value is the array of that
            // clip's events. GetProperty throws KeyNotFoundException for an unknown name. Nothing
            // is cached, so each call creates new clips.
            var clips = new List<AnimationClip>();
            foreach (JsonProperty clip in controllers.GetProperty(name).EnumerateObject())
            {
                var events = new List<AnimationEvent>();
                foreach (JsonElement e in clip.Value.EnumerateArray())
                {
                    var animation_event = new AnimationEvent();
                    // Each JSON element is handed to SceneData.Fill together with a new event.
                    SceneData.Fill(animation_event, e);
                    events.Add(animation_event);
                }
                clips.Add(new AnimationClip { name = clip.Name, events = events.ToArray() });
            }
            return new RuntimeAnimatorController { name = name, animationClips = clips.ToArray() };
        }

        /// <summary>
        /// Walls are trigger boxes tagged Obstacle, placed by centre and size.
        /// </summary>
        static void Wall(GameObject walls, Vector2 center, Vector2 size)
        {
            GameObject wall = Child(walls, "Wall");
            wall.tag = "Obstacle";
            wall.layer = 10;
            wall.transform.position = center;
            BoxCollider2D box = wall.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
        }

        static GameObject Ally(GameObject templates, CharacterAssetManager.CharacterNameEnum name)
        {
            // The object is named after the enum value, tagged Ally and placed at the origin.
            GameObject ally = Body(templates, name.ToString(), "Ally", Vector2.zero);
            GameObject icon = Child(ally, "captured_ally_icon");
            icon.AddComponent<Animator>();
            icon.AddComponent<SpriteRenderer>();
            FollowerScript follower = ally.AddComponent<FollowerScript>();
            follower.forceFieldSprite = Child(ally, "force_field").AddComponent<SpriteRenderer>();
            // CharacterID ties the template to its enum value.
            ally.AddComponent<CharacterIDScript>().CharacterID = name;
            return ally;
        }

        static GameObject Enemy(GameObject templates, GameObject effect)
        {
            GameObject enemy = Body(templates, "slime", "Enemy", Vector2.zero);
            EnemyScript script = enemy.AddComponent<EnemyScript>();
            script.movementSpeed = 3f;
            script.movementPattern = EnemyScript.MovementPattern.Random;
            Set(script, "effect", effect.transform);
            return enemy;
        }

        static GameObject Item<T>(GameObject templates, string name) where T : ItemScript
        {
            GameObject item = Body(templates, name, "Untagged", Vector2.zero);
            // Item templates are grid bodies, so ItemParts finds the animator, sprite and collider
            // already there.
            ItemParts(item.AddComponent<T>());
            return item;
        }

        /// <summary>An item's animator, its minimap icon and its sprite.</summary>
        static void ItemParts(ItemScript item)
        {
            // The leader's auto items are bare children, so the animator and sprite are added here
            // when they are missing.
            item.animator = item.GetComponent<Animator>() ?? item.gameObject.AddComponent<Animator>();
            item.animator.runtimeAnimatorController = Controller("Item");
            item.minimapIcon = Child(item.gameObject, "minimap_icon");
            item.childSprites = new[] { item.GetComponent<SpriteRenderer>() ?? item.gameObject.AddComponent<SpriteRenderer>() };
            // A collider is added, disabled, only when none exists; Body items keep their enabled
            // trigger.
            if (item.GetComponent<Collider2D>() == null) item.gameObject.AddComponent<BoxCollider2D>().enabled = false;
        }

        /// <summary>A grid body: sprite, animator and a half-cell trigger collider.</summary>
        static GameObject Body(GameObject parent, string name, string tag, Vector2 position)
        {
            GameObject go = Child(parent, name);
            go.tag = tag;
            go.transform.position = position;
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            // A 0.5 by 0.5 trigger, half a grid cell.
            box.size = new Vector2(0.5f, 0.5f);
            return go;
        }

        /// <summary>
        /// Sets a field by name on the runtime type or the nearest base type that declares it. If
        /// no type declares it, a MissingFieldException naming the runtime type is thrown. SetValue
        /// throws ArgumentException if the value cannot be assigned to the field.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            // Setting transform.parent keeps the world position. The new object sits at the world
            // origin, so the local position is zeroed to move it onto the parent. Callers such as
            // Body then set a world position.
            go.transform.localPosition = Vector3.zero;
            return go;
        }
    }
}
