// Stand-in for the Unity engine (written from the game's calls): objects, game objects and components.
// Unity 4 hierarchy rules: an object is live when it and all its ancestors are active; `active` reads
// live-in-hierarchy and writes the object's own flag; SetActiveRecursively writes the own flag of the
// whole subtree. Adding a component to a live object runs its Awake and OnEnable at once; Start runs
// at the beginning of the next Runtime.Frame(). Destroy takes effect at the end of the frame; then the
// object compares equal to null and converts to false.
// Instantiate copies a GameObject hierarchy (or a component's object) with all its components: every
// instance field is copied except [NonSerialized] ones; references to objects and components inside
// the copied hierarchy point at their copies (also inside arrays and List<T>); arrays and List<T> are
// new containers; objects of the game's own [Serializable] classes are copied deeply; other
// references that are not engine objects (dictionaries, delegates, ...) keep the copy's own
// constructor value. The copy is a root named "<name>(Clone)" at the original's world position; its
// Awake/OnEnable run once all fields are set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the serialization flags on fields and types tell what Instantiate copies

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed, destroyQueued;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject g) return Cloner.Clone(g, null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                Cloner.Clone(c.gameObject, map);
                return map[c];
            }
            var copy = original.CloneAsset();
            copy.destroyed = copy.destroyQueued = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null)) Runtime.QueueDestroy(obj);
        }

        /// <summary>
        /// This stub does nothing with the target, unlike Unity, which keeps the object and its
        /// hierarchy alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference o) { return o != null; }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf = true, notifiedLive = true, asset;
        [NonSerialized] Transform _transform;
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool root)
        {
            this.name = name;
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            if (root) Runtime.rootList.Add(this);
            else notifiedLive = false;
        }

        public Transform transform { get { return _transform; } }

        internal bool live
        {
            get
            {
                var g = this;
                while (true)
                {
                    if (!g.activeSelf || g.destroyed) return false;
                    var p = g._transform.parent;
                    if (p == null) return !g.asset;
                    g = p.go;
                }
            }
        }

        public bool active
        {
            get { return live; }
            set { activeSelf = value; Runtime.Sync(this); }
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlags(this, state);
            Runtime.Sync(this);
        }

        static void SetFlags(GameObject g, bool state)
        {
            g.activeSelf = state;
            foreach (var t in g._transform.children) SetFlags(t.go, state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (notifiedLive) Runtime.Activate(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m) Runtime.Register(m);
            else if (c is Camera cam) Runtime.cameras.Add(cam);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Gather(this, includeInactive, list);
            return list.ToArray();
        }

        static void Gather<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.live) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var ch in g._transform.children) Gather(ch.go, includeInactive, list);
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// A live object by name anywhere, or by path: "/a/b" from a root, "a/b" below any object named a.
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                var parts = name.Substring(1).Split('/');
                foreach (var r in Runtime.rootList.ToArray())
                {
                    var hit = Walk(r, parts, 0);
                    if (hit != null) return hit;
                }
                return null;
            }
            var path = name.Split('/');
            foreach (var r in Runtime.rootList.ToArray())
            {
                var hit = Search(r, path);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject Walk(GameObject g, string[] parts, int i)
        {
            if (!g.live || g.name != parts[i]) return null;
            if (i == parts.Length - 1) return g;
            foreach (var t in g._transform.children)
            {
                var hit = Walk(t.go, parts, i + 1);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject Search(GameObject g, string[] path)
        {
            if (!g.live) return null;
            var hit = Walk(g, path, 0);
            if (hit != null) return hit;
            foreach (var t in g._transform.children)
            {
                hit = Search(t.go, path);
                if (hit != null) return hit;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }

        /// Told when the object becomes live or stops being live (engine components only).
        internal virtual void Live(bool live) { }

        public Animation animation { get { return go.GetComponent<Animation>(); } }
        public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
        public ParticleEmitter particleEmitter { get { return go.GetComponent<ParticleEmitter>(); } }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour m && m.awoken && !m.destroyed && go.notifiedLive)
                {
                    if (value) Runtime.Enable(m); else Runtime.Disable(m);
                }
            }
        }

        internal bool liveAndEnabled { get { return enabledFlag && !destroyed && go.notifiedLive; } }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Vector3 _localScale = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set
            {
                if (parentT == value) return;
                var p = position;
                var s = lossyScale;
                if (parentT != null) parentT.children.Remove(this);
                else Runtime.rootList.Remove(go);
                parentT = value;
                if (value != null) value.children.Add(this);
                else Runtime.rootList.Add(go);
                position = p;
                var ps = value != null ? value.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                Runtime.Sync(go);
            }
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        internal Vector3 lossyScale
        {
            get
            {
                if (parentT == null) return _localScale;
                var p = parentT.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        /// Rotation is not applied anywhere, so it is not kept.
        public Quaternion rotation { set { } }

        /// World position: the parent's position plus the local position scaled by the parent's scale.
        public Vector3 position
        {
            get
            {
                if (parentT == null) return _localPosition;
                var p = parentT.position;
                var s = parentT.lossyScale;
                return new Vector3(p.x + _localPosition.x * s.x, p.y + _localPosition.y * s.y, p.z + _localPosition.z * s.z);
            }
            set { _localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = this.position;
            var s = lossyScale;
            return new Vector3(Div(position.x - p.x, s.x), Div(position.y - p.y, s.y), Div(position.z - p.z, s.z));
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// A descendant by name or relative path "a/b", active or not.
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                Transform hit = null;
                foreach (var c in t.children) if (c.go.name == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        /// Children by index, as Unity does: a child moved away during the loop shifts the rest.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    /// Instantiate's deep copy of a hierarchy.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object Keep = new object();

        internal static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var copy = Build(src, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            Runtime.rootList.Add(copy);
            Runtime.Sync(copy);
            return copy;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, false);
            g.tag = src.tag;
            g.activeSelf = src.activeSelf;
            map[src] = g;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                Component n;
                if (c is Transform) n = g.transform;
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(n);
                }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            if (parent != null)
            {
                g.transform.parentT = parent;
                parent.children.Add(g.transform);
            }
            foreach (var t in src.transform.children)
            {
                if (!t.go.destroyed) Build(t.go, g.transform, map, pairs);
            }
            return g;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field not marked [NonSerialized] is copied, private ones
                    // included, down the whole base-class chain; Unity copies only public fields
                    // and private ones marked [SerializeField], so a private field without that
                    // attribute is copied here but keeps its constructor value in Unity.
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var v = Map(f.GetValue(from), map);
                if (v != Keep) f.SetValue(to, v);
            }
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy; Unity instead fills a null field of a
            // serializable class of the game's own with a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                // Multi-dimensional arrays are copied here as a shallow clone, unlike Unity, whose
                // serializer does not handle them, so a Unity copy keeps its own initial value for
                // such a field.
                if (a.Rank > 1) return a.Clone(); // a table of values (int[,], string[,])
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var x = a.GetValue(i);
                    var y = Map(x, map);
                    r.SetValue(y == Keep ? x : y, i);
                }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v;
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in l)
                {
                    var y = Map(x, map);
                    r.Add(y == Keep ? x : y);
                }
                return r;
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate) && !(t.Namespace ?? "").StartsWith("System"))
            {
                // The nested copy is made without running its constructor, so its [NonSerialized]
                // fields stay zero or null, unlike Unity, where such fields keep the values their
                // initializers give.
                var r = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, r, map);
                return r;
            }
            return Keep;
        }
    }
}
