// Stand-in for the Unity engine (written from the game's calls): the frame loop and the life cycle.
// Runtime is not a Unity name; it is the host API of this stand-in (used by the Player and tests):
//   static float step                      game seconds per frame (default 1/30)
//   static void Frame()                    runs one frame: Start (behaviours live since the last frame),
//                                          Update, due Invokes, coroutines, LateUpdate, OnGUI passes,
//                                          deferred Destroy; then Time advances by step
//   static void Reset()                    destroys every object (OnDisable/OnDestroy run), saves PlayerPrefs,
//                                          clears time, frame count, exceptions, Resources/AssetBundle
//                                          registries, input and GUI state, so a new scene can be built
//   static Action<string> log              where Debug.Log/LogWarning/LogError and caught exceptions go
//   static List<Exception> exceptions      exceptions thrown by game code inside a frame (caught and logged
//                                          as Unity does; the frame goes on)
//   static IEnumerable<GameObject> roots   live root objects, in creation order
//   static void QueueKey(KeyCode key)      a KeyDown and a KeyUp event for the next frame's OnGUI passes
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the imitation engine from static state. Register files each behaviour into the
    /// update, late-update and GUI lists, using the messages that Messages finds by reflection once
    /// per type. Sync, Activate and Enable fire Awake and OnEnable as objects go live and queue
    /// Start, which RunStarts runs at the next Frame, swapping two lists so that starts queued
    /// meanwhile run in a later round. Destroys are queued and flushed at the end of the frame:
    /// OnDisable runs on a whole subtree before any OnDestroy, and destroyed entries are then
    /// pruned from the lists.
    /// </summary>
    public static class Runtime
    {
        public static float step = 1f / 30f;
        public static Action<string> log = Console.WriteLine;
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static double time;
        internal static int frame;
        internal static bool running;
        internal static readonly List<GameObject> rootList = new List<GameObject>();
        internal static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> lateUpdaters = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> guis = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static List<MonoBehaviour> startSpare = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static bool compact;

        public static IEnumerable<GameObject> roots
        {
            get
            {
                foreach (var g in rootList.ToArray()) if (g.live) yield return g;
            }
        }

        public static void QueueKey(KeyCode key)
        {
            GUI.events.Add(new Event(EventType.KeyDown, key));
            GUI.events.Add(new Event(EventType.KeyUp, key));
        }

        public static void Frame()
        {
            running = true;
            RunStarts();
            for (int i = 0, n = updaters.Count; i < n; i++)
            {
                var m = updaters[i];
                if (m.onEnabled && m.started) Call(m, m.messages.Update);
            }
            Scheduler.RunInvokes();
            Scheduler.RunCoroutines();
            for (int i = 0, n = lateUpdaters.Count; i < n; i++)
            {
                var m = lateUpdaters[i];
                if (m.onEnabled && m.started) Call(m, m.messages.LateUpdate);
            }
            GUI.RunPasses();
            FlushDestroys();
            time += step;
            frame++;
            running = false;
        }

        public static void Reset()
        {
            // OnDestroy may create objects (a lazy singleton); they are destroyed in the next round.
            for (int round = 0; round < 10 && rootList.Exists(g => !g.destroyed); round++)
            {
                foreach (var g in rootList.ToArray()) DestroyNow(g);
                FlushDestroys();
            }
            foreach (var o in new List<Object>(Resources.assets.Values)) if (o is GameObject g) DestroyNow(g);
            destroyQueue.Clear();
            rootList.Clear(); updaters.Clear(); lateUpdaters.Clear(); guis.Clear(); cameras.Clear();
            startQueue.Clear(); startSpare.Clear(); Scheduler.Clear(); exceptions.Clear();
            running = false;
            Resources.assets.Clear(); Resources.placeholders.Clear(); AssetBundle.mains.Clear();
            Input.SetTouches();
            Input.ResetTaps();
            GUI.Clear();
            PlayerPrefs.Unload();
            time = 0; frame = 0;
        }

        // ---- life cycle -------------------------------------------------------------------

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            exceptions.Add(e);
            log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static object Call(MonoBehaviour m, Func<MonoBehaviour, object> f)
        {
            if (f == null) return null;
            try { return f(m); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Register(MonoBehaviour m)
        {
            var ms = m.messages = Messages.Of(m.GetType());
            if (ms.Update != null) updaters.Add(m);
            if (ms.LateUpdate != null) lateUpdaters.Add(m);
            if (ms.OnGUI != null) guis.Add(m);
        }

        /// Brings the components of g and its subtree in line with whether each object is live.
        internal static void Sync(GameObject g)
        {
            if (g.destroyed) return;
            bool live = g.live;
            if (live != g.notifiedLive)
            {
                g.notifiedLive = live;
                var cs = g.components.ToArray();
                foreach (var c in cs)
                {
                    if (live) Activate(c); else Deactivate(c);
                }
            }
            var ch = g.transform.children;
            for (int i = 0; i < ch.Count; i++) Sync(ch[i].go);
        }

        internal static void Activate(Component c)
        {
            var m = c as MonoBehaviour;
            if (m == null) { c.Live(true); return; }
            if (m.destroyed) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, m.messages.Awake);
                if (m.destroyed || !m.go.notifiedLive) return;
            }
            Enable(m);
        }

        internal static void Enable(MonoBehaviour m)
        {
            if (!m.enabledFlag || m.onEnabled) return;
            m.onEnabled = true;
            Call(m, m.messages.OnEnable);
            if (!m.started && !m.startQueued)
            {
                m.startQueued = true;
                startQueue.Add(m);
            }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (!m.onEnabled) return;
            m.onEnabled = false;
            Call(m, m.messages.OnDisable);
        }

        internal static void Deactivate(Component c)
        {
            var m = c as MonoBehaviour;
            if (m == null) { c.Live(false); return; }
            Disable(m);
            Scheduler.StopCoroutines(m, null);
        }

        static void RunStarts()
        {
            for (int round = 0; startQueue.Count > 0 && round < 100; round++)
            {
                var q = startQueue;
                startQueue = startSpare;
                startSpare = q;
                foreach (var m in q)
                {
                    m.startQueued = false;
                    if (m.destroyed || !m.onEnabled || m.started) continue;
                    m.started = true;
                    if (Call(m, m.messages.Start) is IEnumerator e) m.StartCoroutine(e);
                }
                q.Clear();
            }
        }

        // ---- destruction ------------------------------------------------------------------

        internal static void QueueDestroy(Object o)
        {
            if (!o.destroyed && !o.destroyQueued)
            {
                o.destroyQueued = true;
                destroyQueue.Add(o);
            }
        }

        static void FlushDestroys()
        {
            for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
            destroyQueue.Clear();
            if (compact)
            {
                compact = false;
                updaters.RemoveAll(m => m.destroyed);
                lateUpdaters.RemoveAll(m => m.destroyed);
                guis.RemoveAll(m => m.destroyed);
                cameras.RemoveAll(c => c.destroyed);
                rootList.RemoveAll(g => g.destroyed);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (var x in all)
                {
                    if (!x.notifiedLive) continue;
                    x.notifiedLive = false;
                    foreach (var c in x.components.ToArray()) Deactivate(c);
                }
                foreach (var x in all)
                {
                    foreach (var c in x.components.ToArray()) Finish(c);
                    x.destroyed = true;
                }
                var t = g.transform;
                if (t.parent != null) t.parent.children.Remove(t);
                compact = true;
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                Deactivate(c);
                Finish(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var t in g.transform.children) Collect(t.go, all);
        }

        static void Finish(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m)
            {
                Scheduler.StopCoroutines(m, null);
                Scheduler.CancelInvokes(m, null);
                if (m.awoken) Call(m, m.messages.OnDestroy);
                Scheduler.StopCoroutines(m, null);
                Scheduler.CancelInvokes(m, null);
            }
            c.destroyed = true;
            compact = true;
        }
    }

    /// Unity messages of one MonoBehaviour type, found by reflection (any access level, inherited) once.
    internal sealed class Messages
    {
        public Func<MonoBehaviour, object> Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy, OnGUI;
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static readonly MethodInfo bindVoid = typeof(Messages).GetMethod(nameof(BindVoid), BindingFlags.NonPublic | BindingFlags.Static);
        static readonly MethodInfo bindValue = typeof(Messages).GetMethod(nameof(BindValue), BindingFlags.NonPublic | BindingFlags.Static);

        internal static Messages Of(Type t)
        {
            if (cache.TryGetValue(t, out var ms)) return ms;
            ms = new Messages
            {
                Awake = Bind(t, "Awake"), Start = Bind(t, "Start"), Update = Bind(t, "Update"),
                LateUpdate = Bind(t, "LateUpdate"), OnEnable = Bind(t, "OnEnable"), OnDisable = Bind(t, "OnDisable"),
                OnDestroy = Bind(t, "OnDestroy"), OnGUI = Bind(t, "OnGUI"),
            };
            cache[t] = ms;
            return ms;
        }

        internal static MethodInfo Find(Type t, string name, int args)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(f))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == args) return m;
                }
            }
            return null;
        }

        static Func<MonoBehaviour, object> Bind(Type t, string name)
        {
            var m = Find(t, name, 0);
            if (m == null) return null;
            var g = m.ReturnType == typeof(void) ? bindVoid.MakeGenericMethod(m.DeclaringType) : bindValue.MakeGenericMethod(m.DeclaringType, m.ReturnType);
            return (Func<MonoBehaviour, object>)g.Invoke(null, new object[] { m });
        }

        static Func<MonoBehaviour, object> BindVoid<T>(MethodInfo m)
        {
            var a = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), null, m);
            return b => { a((T)(object)b); return null; };
        }

        static Func<MonoBehaviour, object> BindValue<T, R>(MethodInfo m)
        {
            var f = (Func<T, R>)Delegate.CreateDelegate(typeof(Func<T, R>), null, m);
            return b => f((T)(object)b);
        }
    }
}
