// Stand-in for the Unity engine's serialization: which fields a scene or prefab holds, Instantiate's copy of
// a whole object tree (references inside the tree point at the clones), and the filling of serialized
// references that a scene leaves unset (a component type gets the scene's object of that type or a new
// child carrying it; GameObjects, sprites, clips and the like get blank ones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    static class Serialized
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly Own = typeof(Serialized).Assembly;

        /// <summary>Fields Unity would serialize; for the stand-in's own types every field that is not [NonSerialized].</summary>
        public static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(Flags))
                {
                    if (field.IsNotSerialized || field.IsLiteral || field.IsInitOnly) continue;
                    if (t.Assembly == Own || field.IsPublic || field.IsDefined(typeof(SerializeField))) list.Add(field);
                }
            return cache[type] = list.ToArray();
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType || t.Assembly == typeof(object).Assembly) return false;
            return t.IsSerializable || t.Assembly == Own;
        }
    }

    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<GameObject> place = null)
        {
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.suppress++;
            try
            {
                root = CloneObject(srcRoot, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src) CopyFields(src, pair.Value, src.GetType(), map);
                root.name = srcRoot.name + "(Clone)";
                Engine.Root(root, Engine.activeScene);
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
                place?.Invoke(root);
            }
            finally { Engine.suppress--; }
            if (root.activeInHierarchy) Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false, false) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            foreach (var c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.name = c.name;
                go.AttachComponent(copy);
                map[c] = copy;
            }
            Engine.RegisterClone(go);
            if (parent != null)
            {
                go.transform.parentValue = parent;
                parent.children.Add(go.transform);
            }
            foreach (var child in src.transform.children) CloneObject(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            foreach (var f in Serialized.Fields(type))
            {
                if (!Serialized.IsSerializable(f.FieldType))
                {
                    if (f.DeclaringType.Assembly == Serialized.Own && !typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, f.GetValue(src));
                    continue;
                }
                f.SetValue(dst, Copy(f.GetValue(src), map));
            }
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var e in l) list.Add(Copy(e, map));
                    return list;
            }
            var t = value.GetType();
            if (t.IsValueType) return value;
            var copy = Activator.CreateInstance(t, true);
            CopyFields(value, copy, t, map);
            return copy;
        }
    }

    static class Autofill
    {
        public static void Fill(List<GameObject> created, SceneData scene)
        {
            var queue = new Queue<Component>(created.Where(g => !g.destroyed).SelectMany(g => g.components));
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (!c.destroyed) FillFields(c, c.GetType(), c.gameObject, queue, 0);
            }
        }

        static void FillFields(object target, Type type, GameObject owner, Queue<Component> queue, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Serialized.Fields(type))
            {
                if (f.DeclaringType.Assembly == Serialized.Own && !f.IsDefined(typeof(SerializeField))) continue;
                if (f.IsDefined(typeof(HideInInspector))) continue;
                var value = f.GetValue(target);
                var filled = FillValue(f.FieldType, value, f.Name, owner, queue, depth);
                if (!ReferenceEquals(value, filled)) f.SetValue(target, filled);
            }
        }

        /// <summary>An element of an array or list gets an object of its own, never the scene's shared one.</summary>
        static object FillValue(Type type, object value, string name, GameObject owner, Queue<Component> queue, int depth, bool element = false)
        {
            if (type == typeof(string)) return value ?? "";
            if (typeof(Object).IsAssignableFrom(type))
                return value is Object o && !o.destroyed ? value : MakeReference(type, name, owner, queue, element);
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                var a = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(FillValue(type.GetElementType(), a.GetValue(i), name + i, owner, queue, depth + 1, true), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)value ?? (IList)Activator.CreateInstance(type);
                var e = type.GetGenericArguments()[0];
                for (int i = 0; i < l.Count; i++) l[i] = FillValue(e, l[i], name + i, owner, queue, depth + 1, true);
                return l;
            }
            if (type.IsClass && Serialized.IsSerializable(type) && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                value ??= Activator.CreateInstance(type, true);
                if (type.Assembly != Serialized.Own) FillFields(value, type, owner, queue, depth + 1);
            }
            return value;
        }

        static Object MakeReference(Type type, string name, GameObject owner, Queue<Component> queue, bool element)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if ((type.Assembly != Serialized.Own && !element) || type.IsAbstract)
                {
                    var found = Find(type, owner);
                    if (found != null || type.IsAbstract) return found;
                }
                // A game script made for an unset reference starts inactive, so that it does not wake
                // and act beside the scene's own objects; engine parts (texts, images, ...) start active.
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                if (type.Assembly != Serialized.Own) go.SetActive(false);
                var c = go.AddComponent(type);
                queue.Enqueue(c);
                return c;
            }
            if (type.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            asset.isAsset = true;
            return asset;
        }

        /// <summary>The object of that type in the same prefab, or in the loaded scenes for a scene object.</summary>
        static Component Find(Type type, GameObject owner)
        {
            IEnumerable<GameObject> pool;
            var root = owner.transform.root.gameObject;
            if (root.sceneData == null) pool = Tree(root);
            else pool = Engine.LoadedScenes.Concat(new[] { Engine.dontDestroy, root.sceneData }).Distinct().SelectMany(s => s.roots.ToList()).SelectMany(Tree);
            foreach (var go in pool)
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }
    }
}
