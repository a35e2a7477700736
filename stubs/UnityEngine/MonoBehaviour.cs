// Stand-in of the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke), the yield instructions, and the reflection-based messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines and Invoke calls live in the shared Scheduler lists. StartCoroutine steps a
    /// routine once right away, and the frame loop later resumes it through ResumeCoroutines,
    /// ResumeEndOfFrame and RunInvokes. Messages looks methods up by name for the string overloads
    /// and for Invoke. A routine that yields an IEnumerator starts it as a child coroutine and is
    /// stepped again as soon as that child finishes. The Stop and Cancel calls only mark matching
    /// entries done and remove them from those lists.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// Runs the routine at once up to its first yield, then each frame as its yields allow.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            Scheduler.coroutines.Add(c);
            Scheduler.Step(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Messages.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = StartCoroutine(routine);
            if (c != null) c.method = methodName;
            return c;
        }
        public void StopCoroutine(string methodName) => Scheduler.Stop(c => c.owner == this && c.method == methodName);
        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(c => c == routine);
        public void StopAllCoroutines() => Scheduler.Stop(c => c.owner == this);

        /// Calls the method after `time` seconds of game time (also while the behaviour is disabled).
        public void Invoke(string methodName, float time) =>
            Scheduler.invokes.Add(new Scheduler.Invocation { owner = this, method = methodName, due = Time.t + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Scheduler.invokes.Add(new Scheduler.Invocation { owner = this, method = methodName, due = Time.t + time, rate = repeatRate });
        public void CancelInvoke() => Scheduler.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Scheduler.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking() => Scheduler.invokes.Any(i => i.owner == this);
        public bool IsInvoking(string methodName) => Scheduler.invokes.Any(i => i.owner == this && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;        // the last yielded value
        internal double resumeAt;    // for WaitForSeconds
        internal bool done;
        internal int steppedFrame;
    }

    /// The coroutines and Invoke calls, resumed by the frame loop.
    internal static class Scheduler
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; }

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();

        internal static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            object y;
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
                y = c.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            if (c.done) return;   // stopped from inside
            c.wait = y;
            if (y is WaitForSeconds w) c.resumeAt = Time.t + w.seconds;
            else if (y is IEnumerator nested) c.wait = c.owner.StartCoroutine(nested);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var parent in coroutines.Where(p => p.wait == c).ToList())
                if (!parent.done) Step(parent);
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.Where(x => match(x)).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.t >= c.resumeAt;
                case WaitForEndOfFrame _: return false;
                case Coroutine child: return child.done;
                case WWW www: return www.isDone;
                default: return true;
            }
        }

        /// After Update: resumes what waits for the next frame, finished seconds, finished coroutines.
        internal static void ResumeCoroutines()
        {
            foreach (var c in coroutines.ToList())
                if (!c.done && c.steppedFrame != Time.frameCount && Object.Alive(c.owner) && Ready(c)) Step(c);
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (var c in coroutines.Where(x => x.wait is WaitForEndOfFrame).ToList())
                if (!c.done && c.wait is WaitForEndOfFrame && Object.Alive(c.owner)) Step(c);
        }

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || Time.t < i.due) continue;
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                if (Object.Alive(i.owner)) Messages.Send(i.owner, i.method, null);
            }
        }

        internal static void Forget(MonoBehaviour owner)
        {
            Stop(c => c.owner == owner);
            invokes.RemoveAll(i => i.owner == owner);
        }

        internal static void Clear() { coroutines.Clear(); invokes.Clear(); }
    }

    /// Unity's messages: methods found by name on the script's class or its bases, public or not; cached per type.
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (!cache.TryGetValue(type, out var byName)) cache[type] = byName = new Dictionary<string, MethodInfo>();
            if (byName.TryGetValue(name, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(Flags).Where(x => x.Name == name && x.GetParameters().Length <= 1)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return byName[name] = m;
        }

        /// Calls the method if the target has it; an IEnumerator result is started as a coroutine. True when found.
        internal static bool Send(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.go.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        /// Sends to every MonoBehaviour of the object (disabled ones too, as in Unity).
        internal static bool SendToObject(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (Object.Alive(mb)) any |= Send(mb, name, arg);
            return any;
        }
    }
}
