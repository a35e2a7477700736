// Stand-in of the Unity engine (UnityEngine): Animator (keeps its parameters, layer weights and played states; the base layer's clip
// plays in the time of its update mode and calls its events), AnimationClip with its events, RuntimeAnimatorController, AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public sealed class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;
        [NonSerialized] int nextEvent;
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, string> states = new Dictionary<int, string>();

        /// CRC-32 of the name, as Unity hashes names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default(T);

        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        /// A trigger stays set until reset (no state machine consumes it); the clip it leads to, if the controller has one, plays.
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            parameters[id] = true;
            AnimationClip next = Clip(id);
            if (next != null) PlayClip(next);
        }
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        public void ResetTrigger(int id) => parameters[id] = false;

        /// The base layer weighs 1, the others 0 until set.
        public float GetLayerWeight(int layerIndex) => weights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f;
        public void SetLayerWeight(int layerIndex, float weight) => weights[layerIndex] = weight;

        /// Records the state name for the layer (layer -1 means the base layer); on the base layer its clip plays, or none.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            states[Math.Max(layer, 0)] = stateName;
            if (layer <= 0) PlayClip(Clip(StringToHash(stateName)));
        }
        /// Stand-in only: the state last given to Play on that layer, or null.
        public string PlayedState(int layer = 0) => states.TryGetValue(layer, out var s) ? s : null;

        /// The controller's clip named after that state or trigger.
        AnimationClip Clip(int id) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => StringToHash(c.name) == id);

        void PlayClip(AnimationClip next)
        {
            clip = next;
            clipTime = 0f;
            nextEvent = 0;
        }

        /// Enabling starts the default state's clip ("Entry") from its beginning, as the engine does.
        internal override void EngineEnable() => PlayClip(Clip(StringToHash("Entry")));
        internal override void EngineDisable() => clip = null;

        /// Run by the frame loop after Update: the clip moves on by the frame's time of the update mode, and its events that fall due
        /// call their methods on this object (SendMessage), each once.
        internal void Advance()
        {
            if (clip == null || !isActiveAndEnabled) return;
            AnimationClip playing = clip;
            clipTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            while (clip == playing && isActiveAndEnabled && nextEvent < playing.events.Length && playing.events[nextEvent].time <= clipTime)
            {
                AnimationEvent e = playing.events[nextEvent++];
                go.SendMessage(e.functionName, e.floatParameter);
            }
        }
    }

    /// A controller's clips, each named after what plays it: "Entry" (the default state, played when the animator is enabled), a trigger, or a state given to Play.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    /// A method called by name at its time in the clip, with its float parameter.
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public float floatParameter;
    }

    /// A named placeholder clip with its events, in time order.
    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// Hermite curve through its keys, clamped outside them; a curve without keys gives 0.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 0; i + 1 < keys.Length; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time > b.time) continue;
                float d = b.time - a.time;
                if (d <= 0f) return b.value;
                float t = (time - a.time) / d, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * d * a.outTangent
                     + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * d * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
