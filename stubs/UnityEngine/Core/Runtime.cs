// Stand-in for Unity's native runtime services: message lookup by name, serialized-field rules, Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Finds engine messages by name through reflection, decides which fields count as serialized,
    /// and clones GameObject hierarchies for Instantiate. Make copies each object and records
    /// old-to-new pairs in a map. CopyFields then copies serialized values with object references
    /// remapped through that map, and the new MonoBehaviours are handed to EngineLoop last.
    /// </summary>
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> noArg = new Dictionary<(Type, string), MethodInfo>();

        // Methods with this name declared on the type or its bases (most derived first), below the engine's own base classes.
        static MethodInfo[] Candidates(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
            return cache[(type, name)] = list.ToArray();
        }

        internal static MethodInfo Find(Type type, string name, object arg)
        {
            if (arg == null)
            {
                if (!noArg.TryGetValue((type, name), out MethodInfo m))
                    noArg[(type, name)] = m = Candidates(type, name).FirstOrDefault(x => x.GetParameters().Length == 0);
                return m;
            }
            MethodInfo[] c = Candidates(type, name);
            return c.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                ?? Find(type, name, null);
        }

        static object Invoke(MethodInfo m, object target, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // Calls an engine message (Awake, Update, ...) if the object's class declares it.
        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null);
            return m == null ? null : Invoke(m, target, null);
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object arg, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in targets.ToList())
            {
                if (!g || !g.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    MethodInfo m = mb.destroyed ? null : Find(mb.GetType(), name, arg);
                    if (m == null) continue;
                    received = true;
                    Invoke(m, mb, arg);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    internal static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object) || t == typeof(ValueType);
        }

        // Every instance field of the type and its bases, stopping at the engine's core classes.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType) list.AddRange(t.GetFields(Flags));
            return fieldCache[type] = list.ToArray();
        }

        internal static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.Events.UnityEventBase") return true;
            return false;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists pass here because the element check recurses,
            // while Unity does not serialize nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Assembly == Engine || t.IsDefined(typeof(SerializableAttribute), false);
            return IsSerializableClass(t);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && IsSerializableType(f.FieldType);
        }

        // Unity never leaves serialized strings, lists, arrays or serializable class fields null.
        internal static void InitFields(object o, int depth = 0)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (!IsSerialized(f)) continue;
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v != null)
                {
                    if (depth < 7 && IsSerializableClass(t) && !IsUnityEvent(t)) InitFields(v, depth + 1);
                    continue;
                }
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (IsSerializableClass(t) && depth < 7 && t.GetConstructor(Type.EmptyTypes) != null || IsUnityEvent(t))
                {
                    v = Activator.CreateInstance(t, true);
                    if (!IsUnityEvent(t)) InitFields(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        // Copies the fields Unity would serialize (for the engine's own classes: every field holding values, lists or arrays), remapping references through map.
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                Type t = f.FieldType;
                bool engineOwn = f.DeclaringType.Assembly == Engine && (IsSerializableType(t) || t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
                if (!engineOwn && !IsSerialized(f)) continue;
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
            }
        }

        internal static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            // A cloned UnityEvent is a new empty one, so the persistent listeners that Unity's
            // Instantiate copies are lost.
            if (IsUnityEvent(t)) return Activator.CreateInstance(t, true);
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CloneValue(item, map, depth));
                return list;
            }
            if (IsSerializableClass(t) && depth < 10)
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneHierarchy(g, parent, worldStays, position, rotation, null);
            if (original is Component c) return (Component)CloneHierarchy(c.go, parent, worldStays, position, rotation, c);
            Object copy = original.ShallowCopy();
            if (original is ScriptableObject)
            {
                copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.CopyFields(original, copy, new Dictionary<object, object>(), 0);
            }
            copy._name = original._name + "(Clone)";
            if (copy is ScriptableObject) { Messages.Call(copy, "Awake"); Messages.Call(copy, "OnEnable"); }
            return copy;
        }

        static Object CloneHierarchy(GameObject original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation, Component wanted)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Make(original.tr, map, pairs);
            root._name = original._name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                Serialization.CopyFields(from, to, map, 0);
                if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            }
            if (parent is not null)
            {
                root.tr.parentTr = parent;
                parent.children.Add(root.tr);
            }
            if ((parent is null || worldStays) && position == null) { root.tr.position = original.tr.position; root.tr.rotation = original.tr.rotation; }
            if (position is Vector3 p) root.tr.position = p;
            if (rotation is Quaternion r) root.tr.rotation = r;

            var mbs = root.tr.SelfAndDescendants().SelectMany(t => t.go.components.OfType<MonoBehaviour>()).ToList();
            EngineLoop.behaviours.AddRange(mbs);
            foreach (MonoBehaviour mb in mbs) EngineLoop.Refresh(mb);
            return wanted is null ? root : (Object)map[wanted];
        }

        static GameObject Make(Transform src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject from = src.go;
            var go = new GameObject(from._name, src is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelfValue = from.activeSelfValue;
            go.tag = from.tag;
            go.layer = from.layer;
            go.tr.CopyLocal(src);
            if (src is RectTransform) pairs.Add((src, go.tr));
            map[from] = go;
            map[src] = go.tr;
            foreach (Component c in from.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.children)
            {
                GameObject cg = Make(child, map, pairs);
                cg.tr.parentTr = go.tr;
                go.tr.children.Add(cg.tr);
            }
            return go;
        }
    }
}
