// Stand-in of the Unity engine (UnityEngine): Engine, the frame loop and object bookkeeping that the player program and tests drive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// Drives the stand-in: the player program and tests call it; the game code never does.
    public static class Engine
    {
        public static float FrameStep = 1f / 60f;
        public static string DataPath;                 // the data/ folder
        public static string LevelName = "";           // Application.loadedLevelName; LoadLevel also sets it
        public static Action<string> LevelLoader;      // called by LoadLevel after the old objects are gone
        public static bool QuitRequested;              // set by Application.Quit
        public static int ScreenWidth = 640, ScreenHeight = 1136;
        public static float ScreenDpi = 326f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> timedDestroy = new List<KeyValuePair<Object, double>>();
        internal static string levelToLoad;

        /// Every live GameObject, roots and children, in creation order.
        public static IList<GameObject> AllObjects => objects.AsReadOnly();

        // ---------------- the frame ----------------
        /// Runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, animation events, LateUpdate, physics, audio, end of frame, destruction, level load.
        public static void Frame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            Input.SendMouseDown();
            RunStarts();
            if (Time.timeScale > 0f) Call("FixedUpdate");
            Call("Update");
            Scheduler.ResumeCoroutines();
            Scheduler.RunInvokes();
            foreach (var a in components.OfType<Animator>().ToList()) a.Advance();
            Call("LateUpdate");
            if (Time.deltaTime > 0f) Physics2D.Step(Time.deltaTime);
            foreach (var a in components.OfType<AudioSource>().ToList()) a.Advance(Time.unscaledDeltaTime);
            Scheduler.ResumeEndOfFrame();
            ProcessDestroys();
            if (levelToLoad != null) LoadLevelNow();
        }

        static IEnumerable<MonoBehaviour> Running() =>
            components.OfType<MonoBehaviour>().Where(b => !b.destroyed && b.isActiveAndEnabled).ToList();

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var toStart = Running().Where(b => !b.started).ToList();
                if (toStart.Count == 0) return;
                foreach (var b in toStart)
                    if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Messages.Send(b, "Start", null); }
            }
        }

        static void Call(string message)
        {
            foreach (var b in Running())
                if (b.started && !b.destroyed && b.isActiveAndEnabled && Messages.Find(b.GetType(), message) != null) Messages.Send(b, message, null);
        }

        // ---------------- lifecycle ----------------
        internal static void Register(Component c) => components.Add(c);

        /// Brings a behaviour's Awake / OnEnable / OnDisable up to date with its enabled flag and its object's activity.
        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed || b.go == null) return;
            if (!b.awoken && b.go.activeInHierarchy)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Messages.Send(b, "Awake", null);
                if (b.destroyed) return;
            }
            bool want = b.awoken && b.m_Enabled && b.go.activeInHierarchy;
            if (want == b.enableSent) return;
            b.enableSent = want;
            if (want) { b.EngineEnable(); if (b is MonoBehaviour) Messages.Send(b, "OnEnable", null); }
            else { if (b is MonoBehaviour) Messages.Send(b, "OnDisable", null); b.EngineDisable(); }
        }

        /// After an activity change of a subtree: Awake / OnEnable / OnDisable; coroutines stop on deactivation.
        internal static void RefreshTree(GameObject root)
        {
            foreach (var g in root.Tree(true).ToList())
                foreach (var c in g.components.ToList())
                {
                    if (c is Behaviour b) Refresh(b);
                    if (c is MonoBehaviour mb && !g.activeInHierarchy) Scheduler.Stop(x => x.owner == mb);
                }
        }

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            if (t > 0f) timedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.t + t));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            foreach (var kv in timedDestroy.Where(kv => kv.Value <= Time.t).ToList())
            {
                timedDestroy.Remove(kv);
                ScheduleDestroy(kv.Key, 0f);
            }
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// Sends OnDisable and OnDestroy, then removes the object; it compares equal to null from then on.
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject g)
            {
                var tree = g.Tree(true).ToList();
                foreach (var b in tree.SelectMany(x => x.components).OfType<Behaviour>().ToList()) SendDestroyMessages(b);
                if (!Object.Alive(g)) return;
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (var x in tree)
                {
                    foreach (var c in x.components) Forget(c);
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                if (comp is Behaviour b) SendDestroyMessages(b);
                comp.go.components.Remove(comp);
                Forget(comp);
            }
            else obj.destroyed = true;
        }

        static void SendDestroyMessages(Behaviour b)
        {
            if (b.destroyed) return;
            if (b.enableSent)
            {
                b.enableSent = false;
                if (b is MonoBehaviour) Messages.Send(b, "OnDisable", null);
                b.EngineDisable();
            }
            if (b.awoken && b is MonoBehaviour) Messages.Send(b, "OnDestroy", null);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            if (c is MonoBehaviour mb) Scheduler.Forget(mb);
        }

        static void LoadLevelNow()
        {
            string name = levelToLoad;
            levelToLoad = null;
            foreach (var g in objects.Where(x => x.transform.parentT == null && !x.keepOnLoad).ToList()) DestroyNow(g);
            LevelName = name;
            LevelLoader?.Invoke(name);
        }

        // ---------------- the player's controls ----------------
        /// Destroys every object at once (no messages), clears input, physics pairs, time, timeScale, QuitRequested, the loaded level and its loader.
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            Scheduler.Clear();
            Input.Clear();
            Physics2D.Clear();
            Time.Clear();
            Random.rng = new System.Random(0);
            levelToLoad = null;
            QuitRequested = false;
            LevelName = "";
            LevelLoader = null;
        }

        public static void SetTouches(params Touch[] touches) => Input.pendingTouches = touches ?? new Touch[0];
        public static void PressKey(KeyCode key) => Input.pressedKeys.Add(key);
        public static void SetKey(KeyCode key, bool held) => Input.SetKey(key, held);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void PressButton(string name) => Input.pressedButtons.Add(name);
        /// The position stays; a press (not held before) sends OnMouseDown to the topmost collider under the point, seen through Camera.main.
        public static void SetMouse(Vector3 position, bool? buttonHeld = null) => Input.SetMouse(position, buttonHeld);
        /// Same as Application.Quit.
        public static void SendQuit()
        {
            if (QuitRequested) return;
            foreach (var mb in components.OfType<MonoBehaviour>().Where(b => !b.destroyed && b.go.activeInHierarchy).ToList())
                Messages.Send(mb, "OnApplicationQuit", null);
            QuitRequested = true;
        }
    }
}
