// Stand-in of the Unity engine (UnityEngine): what is drawn and seen (Renderer, SpriteRenderer, Sprite, Texture, ParticleSystem, GUIText, Camera, Screen, Gizmos); nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Render and camera settings are kept as plain values, and only the camera's screen, viewport
    /// and world conversions compute anything.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        /// A unit square around the object, scaled with it (the art is blank).
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    /// A blank placeholder picture with a name.
    public sealed class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; }
    }

    /// Orthographic view looking along +z from its position; the screen conversions use pixelRect and orthographicSize.
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Defaults to orthographic here, while a Camera added in Unity starts out perspective; the
        /// conversions below use the orthographic formulas whatever this is set to.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        Rect? pixels;

        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public Rect pixelRect { get => pixels ?? new Rect(0, 0, Screen.width, Screen.height); set => pixels = value; }
        public float pixelWidth => pixelRect.width;
        public float pixelHeight => pixelRect.height;
        public float aspect => pixelWidth / pixelHeight;

        float UnitsPerPixel => 2f * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect; Vector3 c = transform.position; float u = UnitsPerPixel;
            return new Vector3(c.x + (p.x - r.x - r.width / 2f) * u, c.y + (p.y - r.y - r.height / 2f) * u, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect; Vector3 c = transform.position; float u = UnitsPerPixel;
            return new Vector3(r.x + r.width / 2f + (p.x - c.x) / u, r.y + r.height / 2f + (p.y - c.y) / u, p.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
    }

    public static class Screen
    {
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
        public static float dpi => Engine.ScreenDpi;
    }

    /// Editor drawing aids; nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
