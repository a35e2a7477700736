// Stand-in of the Unity engine (UnityEngine): Input (touches, mouse, keys, axes, buttons) fed by the player's commands through Engine, plus Touch, TouchPhase and KeyCode.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// Settable, so the player can inject touches.
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        // set by Engine for the next frame
        internal static Touch[] pendingTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> pressedButtons = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>(), pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        static bool mouseHeld, pendingMouseDown, pendingMouseUp;
        static Vector3 mousePos;
        // this frame
        static Touch[] frameTouches = new Touch[0];
        static HashSet<KeyCode> frameDown = new HashSet<KeyCode>(), frameUp = new HashSet<KeyCode>(), framePressed = new HashSet<KeyCode>();
        static HashSet<string> frameButtons = new HashSet<string>();
        static bool frameMouseDown, frameMouseUp;

        public static Touch[] touches => (Touch[])frameTouches.Clone();
        public static int touchCount => frameTouches.Length;
        public static Touch GetTouch(int index) => frameTouches[index];

        public static Vector3 mousePosition => mousePos;
        /// <summary>
        /// Only button 0 is tracked. Buttons 1 and 2 always read false in this stub, while Unity
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && (mouseHeld || frameMouseDown);
        public static bool GetMouseButtonDown(int button) => button == 0 && frameMouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && frameMouseUp;

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key) || framePressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => frameDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => frameUp.Contains(key);

        /// <summary>
        /// An axis name that was not set through Engine.SetAxis and is not Horizontal or Vertical
        /// yields 0 here, and an unknown button name reads false. Unity throws for a name missing
        /// from its Input Manager. Keyboard axes also jump straight to -1, 0 or 1, without Unity's
        /// sensitivity and gravity smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : KeyAxis(axisName);
        /// <summary>
        /// GetAxisRaw returns exactly what GetAxis returns, so the smoothed and raw readings that
        /// differ in Unity are equal in this stub.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButton(string buttonName) => frameButtons.Contains(buttonName) || ButtonKeys(buttonName).Any(GetKey);
        public static bool GetButtonDown(string buttonName) => frameButtons.Contains(buttonName) || ButtonKeys(buttonName).Any(GetKeyDown);

        /// The default Input Manager's keys: Horizontal (left/right arrows, A/D), Vertical (down/up arrows, S/W), Jump (Space).
        static float KeyAxis(string axisName) =>
            axisName == "Horizontal" ? (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f)
            : axisName == "Vertical" ? (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f)
            : 0f;
        static KeyCode[] ButtonKeys(string buttonName) => buttonName == "Jump" ? new[] { KeyCode.Space } : new KeyCode[0];

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held && heldKeys.Add(key)) pendingDown.Add(key);
            if (!held && heldKeys.Remove(key)) pendingUp.Add(key);
        }

        internal static void SetMouse(Vector3 position, bool? held)
        {
            mousePos = position;
            if (held == true && !mouseHeld) pendingMouseDown = true;
            if (held == false && mouseHeld) pendingMouseUp = true;
            if (held.HasValue) mouseHeld = held.Value;
        }

        /// Latches what was set for this frame; keys pressed only for the last frame count as released now.
        internal static void BeginFrame()
        {
            frameTouches = pendingTouches;
            pendingTouches = new Touch[0];
            var releasedPresses = framePressed.Where(k => !heldKeys.Contains(k));
            frameUp = new HashSet<KeyCode>(pendingUp.Concat(releasedPresses));
            framePressed = new HashSet<KeyCode>(pressedKeys);
            frameDown = new HashSet<KeyCode>(pendingDown.Concat(pressedKeys));
            pressedKeys.Clear(); pendingDown.Clear(); pendingUp.Clear();
            frameButtons = new HashSet<string>(pressedButtons);
            pressedButtons.Clear();
            frameMouseDown = pendingMouseDown; frameMouseUp = pendingMouseUp;
            pendingMouseDown = pendingMouseUp = false;
        }

        /// OnMouseDown to the topmost (nearest the camera) collider under the mouse, on a press.
        internal static void SendMouseDown()
        {
            var cam = Camera.main;
            if (!frameMouseDown || cam == null) return;
            Vector2 p = cam.ScreenToWorldPoint(mousePos);
            var hit = Engine.components
                .Where(c => (c is Collider2D c2 && c2.isActiveAndEnabled && c2.OverlapPoint(p)) || (c is BoxCollider b && b.enabled && b.go.activeInHierarchy && b.ContainsXY(p)))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            if (hit != null) Messages.SendToObject(hit.go, "OnMouseDown", null);
        }

        internal static void Clear()
        {
            pendingTouches = frameTouches = new Touch[0];
            pressedKeys.Clear(); pressedButtons.Clear(); axes.Clear(); heldKeys.Clear(); pendingDown.Clear(); pendingUp.Clear();
            frameDown.Clear(); frameUp.Clear(); framePressed.Clear(); frameButtons.Clear();
            mouseHeld = pendingMouseDown = pendingMouseUp = frameMouseDown = frameMouseUp = false;
            mousePos = Vector3.zero;
        }
    }
}
