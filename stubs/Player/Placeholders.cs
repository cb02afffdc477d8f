// Part of the Player (stand-in for the Unity player): blank placeholders for what a scene file
// would hold and the scene code leaves unset.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

#pragma warning disable SYSLIB0050 // NotSerialized tells which fields a scene file holds

namespace Host
{
    public static class Placeholders
    {
        static readonly Assembly engine = typeof(GameObject).Assembly, toolkit = typeof(SpriteRoot).Assembly;

        static bool HostType(Type t) { return t.Assembly == engine || t.Assembly == toolkit; }

        /// <summary>
        /// Fills the null object fields (public or [SerializeField]) of the game's components under
        /// root, inactive ones too: a field of an engine or toolkit type gets a blank child object named
        /// after the field, carrying a component of that type; a null array or List of such gets an
        /// empty one. A field of one of the game's own component types is filled only when deep says
        /// so, and then its new component is filled the same way, depth levels down.
        /// </summary>
        public static void Fill(GameObject root, Func<Type, bool> deep = null, int depth = 3)
        {
            foreach (var m in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!HostType(m.GetType())) FillFields(m, deep, depth);
            }
        }

        static bool Fillable(Type t, Func<Type, bool> deep)
        {
            if (t == typeof(GameObject)) return true;
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return false;
            return HostType(t) || (deep != null && deep(t));
        }

        static void FillFields(Component c, Func<Type, bool> deep, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = c.GetType(); type != null && !HostType(type) && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(flags))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(c);
                    if (ft.IsArray)
                    {
                        if (v == null && Fillable(ft.GetElementType(), deep)) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (v == null && Fillable(ft.GetGenericArguments()[0], deep)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
                    else if (Fillable(ft, deep) && !(v as UnityEngine.Object))
                    {
                        f.SetValue(c, Make(ft, f.Name, c.transform, deep, depth));
                    }
                }
            }
        }

        static UnityEngine.Object Make(Type t, string name, Transform parent, Func<Type, bool> deep, int depth)
        {
            var g = new GameObject(name);
            g.transform.parent = parent;
            g.transform.localPosition = Vector3.zero;
            if (t == typeof(GameObject)) return g;
            if (t == typeof(Transform)) return g.transform;
            var c = g.AddComponent(t);
            if (!HostType(t) && depth > 0) FillFields(c, deep, depth - 1);
            return c;
        }
    }
}
