// Stand-in of the Unity engine (UnityEngine): Component and Behaviour (a component that can be enabled), with the Unity 4 shortcuts.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);

        // Unity 4 shortcuts
        public AudioSource audio => go.audio;
        /// <summary>
        /// Unity 4's Component also had shortcuts such as rigidbody, light and animation. This stub
        /// offers only the ones listed here, so game code that uses the others will not compile
        /// against it.
        /// </summary>
        public Camera camera => go.camera;
        public Collider collider => go.collider;
        public Collider2D collider2D => go.collider2D;
        public Rigidbody2D rigidbody2D => go.rigidbody2D;
        public Renderer renderer => go.renderer;
        public ParticleSystem particleSystem => go.particleSystem;
        public GUIText guiText => go.guiText;
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool awoken, started, enableSent;

        /// Switching it sends OnEnable / OnDisable when the object is active.
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.Refresh(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;

        /// Hooks for the engine's own components (AudioSource...), run with OnEnable / OnDisable.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }
}
