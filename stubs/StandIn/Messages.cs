// Stand-in for the Unity engine: finds message methods (Awake, Update, OnEnable, ...) by name, public or
// not, the most derived declaration only.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace StandIn
{
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t.Assembly != typeof(Messages).Assembly; t = t.BaseType)
            {
                foreach (var candidate in t.GetMethods(Flags))
                    if (candidate.Name == name && !candidate.IsGenericMethodDefinition && candidate.GetParameters().Length <= 1) { m = candidate; break; }
                if (m != null) break;
            }
            cache[(type, name)] = m;
            return m;
        }
    }
}
