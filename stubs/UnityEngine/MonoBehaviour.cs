// Stand-in for the Unity engine (written from the game's calls): behaviours, coroutines and invokes.
// StartCoroutine runs the routine at once up to its first yield; it then resumes in the coroutine
// phase of a later frame (after Update, before LateUpdate): `null` or any other value (such as an
// AsyncOperation, which is done at once) on the next frame, WaitForSeconds after that much game
// time, a WWW when done, a Coroutine when that one has ended. Coroutines end when their behaviour's
// object stops being live or is destroyed (not when the behaviour is only disabled).
// Invoke/InvokeRepeating call a method by name (any access level) after game time, also on
// inactive objects, until cancelled or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal Messages messages;
        [NonSerialized] internal bool awoken, onEnabled, started, startQueued;
        [NonSerialized] internal List<Coroutine> routines;

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, 1) ?? Messages.Find(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator e;
            try { e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException x) { Runtime.Report(x); return null; }
            return Scheduler.Start(this, e, methodName);
        }

        public void StopCoroutine(string methodName) { Scheduler.StopCoroutines(this, methodName); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; routines?.Remove(routine); } }

        public void StopAllCoroutines() { Scheduler.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.Invoke(this, methodName, time, repeatRate); }

        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

        public void CancelInvoke() { Scheduler.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvokes(this, methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;

        internal void Step()
        {
            lastFrame = Runtime.running ? Runtime.frame : Runtime.frame - 1;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Runtime.Report(e); more = false; }
            if (done) return;
            if (!more) { done = true; return; }
            wait = routine.Current;
            if (wait is WaitForSeconds w) resumeAt = Runtime.time + w.seconds;
        }

        internal bool ready
        {
            get
            {
                if (lastFrame == Runtime.frame) return false;
                switch (wait)
                {
                    case WaitForSeconds _: return Runtime.time >= resumeAt - 1e-6;
                    case WWW w: return w.isDone;
                    case Coroutine c: return c.done;
                    default: return true;
                }
            }
        }
    }

    /// <summary>
    /// This stub's AsyncOperation has no isDone, progress or other members, unlike Unity's, so code
    /// that polls those cannot compile against it.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    internal static class Scheduler
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> invokeCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Clear()
        {
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
            invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.notifiedLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, name = name };
            (owner.routines ?? (owner.routines = new List<Coroutine>())).Add(c);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            var rs = owner.routines;
            if (rs == null) return;
            foreach (var c in rs) if (name == null || c.name == name) c.done = true;
            rs.RemoveAll(c => c.done);
        }

        internal static void RunCoroutines()
        {
            for (int i = 0, n = coroutines.Count; i < n; i++)
            {
                var c = coroutines[i];
                if (!c.done && c.ready) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            var key = (owner.GetType(), name);
            if (!invokeCache.TryGetValue(key, out var m)) invokeCache[key] = m = Messages.Find(owner.GetType(), name, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, name = name, method = m, due = Runtime.time + time, repeat = repeat });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (var v in invokes) if (!v.cancelled && v.owner == (object)owner && v.name == name) return true;
            return false;
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (var v in invokes) if (v.owner == (object)owner && (name == null || v.name == name)) v.cancelled = true;
        }

        internal static void RunInvokes()
        {
            for (int i = 0, n = invokes.Count; i < n; i++)
            {
                var v = invokes[i];
                if (v.cancelled || v.owner.destroyed || Runtime.time < v.due - 1e-6) continue;
                if (v.repeat >= 0) v.due += Math.Max(v.repeat, Runtime.step * 0.5f);
                else v.cancelled = true;
                try { v.method.Invoke(v.owner, null); }
                catch (TargetInvocationException e) { Runtime.Report(e); }
            }
            invokes.RemoveAll(v => v.cancelled || v.owner.destroyed);
        }
    }
}
