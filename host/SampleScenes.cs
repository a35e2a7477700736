// The engine samples' scenes and the font tool, started instead of the game (see the README). Each
// scene's objects are built in code with the references the inspector held, and built again when
// Application.LoadLevel reloads the level; the mouse and keys come from the player's commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class SampleScenes
    {
        const int CatcherLayer = 8, BombLayer = 9;

        /// <summary>The parameters of the platformer character's animator controller.</summary>
        static readonly string[] PoseParameters = { "Speed", "Ground", "Crouch" };

        /// <summary>Whether a sample scene is the loaded level.</summary>
        public static bool Active
        {
            get { return Engine.LevelLoader == (Action<string>)Build; }
        }

        /// <summary>Loads the sample scene NAME ("catch" or "platformer") as the level Application.LoadLevel reloads.</summary>
        public static void Load(string name)
        {
            Engine.LevelName = name;
            Engine.LevelLoader = Build;
            Build(name);
        }

        static void Build(string name)
        {
            if (name == "catch") BuildCatch();
            else if (name == "platformer") BuildPlatformer();
            else throw new ArgumentException("no sample scene " + name);
        }

        /// <summary>Runs the font tool on a character grid file under Application.dataPath + "/Fonts/".</summary>
        public static void FontTool(string path)
        {
            new GameObject("CGFontGenerator").AddComponent<CGFontGenerator>().GenerageFontMeta(path);
            Console.WriteLine("written: " + Path.Combine(Engine.DataPath, "Fonts", "out_" + path));
        }

        static GameObject Make(string name, float x, float y, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        static T Collider<T>(GameObject go, bool trigger) where T : Collider2D
        {
            T c = go.AddComponent<T>();
            c.isTrigger = trigger;
            return c;
        }

        static GUIText Text(string name, string text)
        {
            GUIText gui_text = Make(name, 0f, 0f).AddComponent<GUIText>();
            gui_text.text = text;
            return gui_text;
        }

        static ParticleSystem Particles(GameObject go)
        {
            HT_SetParticleSortingLayer sorting = go.AddComponent<HT_SetParticleSortingLayer>();
            sorting.sortingLayerName = "Foreground";
            sorting.sortingOrder = 1;
            return go.AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// The catch game: the camera, the falling things (ball, bomb with its fuse, the explosion) as
        /// prefabs, the hat with its catching trigger, the score and timer texts, the start and restart
        /// buttons, the ground that removes what falls past, and the game controller.
        /// </summary>
        static void BuildCatch()
        {
            GameObject camera_object = Make("Main Camera", 0f, 3f);
            camera_object.transform.position = new Vector3(0f, 3f, -10f);
            camera_object.tag = "MainCamera";
            Camera cam = camera_object.AddComponent<Camera>();

            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            GameObject explosion = Make("Explosion", 0f, 0f, prefabs);
            Particles(explosion);
            GameObject ball = Make("Ball", 0f, 0f, prefabs);
            ball.AddComponent<SpriteRenderer>();
            ball.AddComponent<Rigidbody2D>();
            Collider<CircleCollider2D>(ball, false);
            GameObject bomb = Make("Bomb", 0f, 0f, prefabs);
            bomb.tag = "Bomb";
            bomb.layer = BombLayer;
            bomb.AddComponent<SpriteRenderer>();
            bomb.AddComponent<Rigidbody2D>();
            Collider<CircleCollider2D>(bomb, false);
            HT_Explode explode = bomb.AddComponent<HT_Explode>();
            explode.explosion = explosion;
            explode.effects = new[] { Particles(Make("Fuse", 0f, 0.5f, bomb)) };
            Physics2D.IgnoreLayerCollision(CatcherLayer, BombLayer);

            GameObject hat = Make("Hat", 0f, 0f);
            hat.tag = "Hat";
            hat.transform.localScale = new Vector3(1.5f, 1f, 1f);
            hat.AddComponent<SpriteRenderer>();
            hat.AddComponent<Rigidbody2D>().isKinematic = true;
            Collider<BoxCollider2D>(hat, false).size = new Vector2(1f, 0.6f);
            hat.AddComponent<HT_HatController>().cam = cam;
            HT_Score score = hat.AddComponent<HT_Score>();
            score.ballValue = 10;
            score.scoreText = Text("ScoreText", "");
            GameObject catcher = Make("Catcher", 0f, 0.6f, hat);
            catcher.layer = CatcherLayer;
            Collider<BoxCollider2D>(catcher, true).size = new Vector2(1f, 0.3f);
            catcher.AddComponent<HT_DestroyOnContact>();

            GameObject ground = Make("Ground", 0f, -3f);
            Collider<BoxCollider2D>(ground, true).size = new Vector2(20f, 1f);
            ground.AddComponent<HT_DestroyOnContact>();

            HT_GameController controller = Make("GameController", 0f, 0f).AddComponent<HT_GameController>();
            controller.cam = cam;
            controller.balls = new[] { ball, bomb };
            controller.timeLeft = 20f;
            controller.timerText = Text("TimerText", "");
            controller.gameOverText = Text("GameOverText", "GAME OVER").gameObject;
            controller.gameOverText.SetActive(false);
            controller.hat = hat;

            controller.startButton = Make("StartButton", 0f, 4f);
            Collider<BoxCollider2D>(controller.startButton, true).size = new Vector2(3f, 1f);
            controller.startButton.AddComponent<HT_StartGame>().gameController = controller;
            controller.restartButton = Make("RestartButton", 0f, 3f);
            Collider<BoxCollider2D>(controller.restartButton, true).size = new Vector2(3f, 1f);
            controller.restartButton.AddComponent<HT_Restart>();
            controller.restartButton.SetActive(false);
        }

        /// <summary>
        /// The 2D platformer: a ground ending at x=10, the player-tagged character on it with its
        /// control, and the restart area below, which reloads the level.
        /// </summary>
        static void BuildPlatformer()
        {
            Collider<BoxCollider2D>(Make("Ground", 0f, -1f), false).size = new Vector2(20f, 1f);

            GameObject player = Make("Player", 0f, 0f);
            player.tag = "Player";
            Collider<BoxCollider2D>(player, false);
            player.AddComponent<Platformer2DUserControl>();
            player.GetComponent<PlatformerCharacter2D>().groundCheck = Make("GroundCheck", 0f, -0.5f, player).transform;

            GameObject restart_area = Make("RestartArea", 0f, -8f);
            Collider<BoxCollider2D>(restart_area, true).size = new Vector2(100f, 1f);
            restart_area.AddComponent<Restarter>();
        }

        /// <summary>The sample's commands (see the README): show, mouse, tap, key. False for another command or with no sample loaded.</summary>
        public static bool Run(string command, string arg1, string arg2)
        {
            if (!Active) return false;
            switch (command)
            {
                case "show": Show(); return true;
                case "mouse": Engine.SetMouse(ScreenPoint(arg1, arg2)); break;
                case "tap":
                    Vector3 at = ScreenPoint(arg1, arg2);
                    Engine.SetMouse(at, true);
                    Commands.Frames(1);
                    Engine.SetMouse(at, false);
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg1);
                    if (arg2 == null) Engine.PressKey(key);
                    else Engine.SetKey(key, arg2 == "down");
                    break;
                default: return false;
            }
            Commands.Frames(1);
            return true;
        }

        /// <summary>Screen pixels X Y, or the screen point of the object named X.</summary>
        static Vector3 ScreenPoint(string x, string y)
        {
            if (y != null) return new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0f);
            GameObject go = GameObject.Find(x) ?? throw new ArgumentException("no object " + x);
            return Camera.main.WorldToScreenPoint(go.transform.position);
        }

        /// <summary>The scene's active top objects: position, text, animator pose, particle sorting.</summary>
        static void Show()
        {
            Console.WriteLine("level: " + Application.loadedLevelName);
            foreach (GameObject go in Engine.AllObjects.Where(g => g.activeInHierarchy && g.transform.parent == null).ToList())
            {
                Vector3 p = go.transform.position;
                string line = string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:0.00}, {2:0.00})", go.name, p.x, p.y);
                if (go.guiText != null) line += ": " + (go.guiText.text ?? "").Replace("\n", " ");
                Animator anim = go.GetComponent<Animator>();
                if (anim != null) line += " " + string.Join(" ", PoseParameters.Select(n => n + "=" + (n == "Speed" ? anim.GetFloat(n).ToString("0.##", CultureInfo.InvariantCulture) : anim.GetBool(n).ToString())));
                if (go.particleSystem != null) line += " particles in " + go.particleSystem.renderer.sortingLayerName + " " + go.particleSystem.renderer.sortingOrder;
                Console.WriteLine(line);
            }
        }
    }
}
