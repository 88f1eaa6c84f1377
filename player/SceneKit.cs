// Helpers for the scene builders: objects, components and the inspector values that the code needs.
using System;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Player
{
    static class SceneKit
    {
        public static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component =>
            Obj(name, parent, active).AddComponent<T>();

        public static T Add<T>(this GameObject go) where T : Component => go.AddComponent<T>();

        /// <summary>A prefab: outside the scene, copied by Instantiate.</summary>
        public static GameObject Prefab(string name) => Engine.Prefab(name);

        /// <summary>Builds each named GameObject field as an inactive child: an object that the code only switches on at a step.</summary>
        public static T Hidden<T>(this T target, params string[] fields) where T : Component
        {
            foreach (var field in fields) target.Set(field, Obj(field, target.gameObject, false));
            return target;
        }

        /// <summary>Sets a serialized field by its name, as the inspector does.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
