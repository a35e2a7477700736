// Stand-in of the Unity engine (UnityEngine): Resources.Load from the data/ folder, TextAsset and ScriptableObject.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// A new instance; Awake and OnEnable run as in Unity.
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        byte[] data;
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text
        {
            get { string s = Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; }
        }
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// TextAsset: data/PATH.txt, .json or .bytes (in that order), null when none. Sprite, Texture2D, AudioClip, AnimationClip, GameObject:
        /// a blank placeholder named after the last path element. Other types: null.
        public static Object Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            Object result = null;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in new[] { ".txt", ".json", ".bytes" })
                {
                    string file = Path.Combine(Engine.DataPath ?? "", path + ext);
                    if (File.Exists(file)) { result = new TextAsset(File.ReadAllBytes(file)); break; }
                }
            }
            else if (type == typeof(Sprite)) result = new Sprite();
            else if (type == typeof(Texture2D) || type == typeof(Texture)) result = new Texture2D(1, 1);
            else if (type == typeof(AudioClip)) result = new AudioClip();
            else if (type == typeof(AnimationClip)) result = new AnimationClip();
            else if (type == typeof(GameObject)) return new GameObject(name, true);
            if (result != null) result.name = name;
            return result;
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }
}
