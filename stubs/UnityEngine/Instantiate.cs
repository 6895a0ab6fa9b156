// Stand-in for Unity's object cloning and serialized-field rules (engine host, not rebuilt): Instantiate copies a tree and remaps references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SavedFields
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        // The fields Unity would save for this type: public or [SerializeField], not static/readonly/[NonSerialized], of a type Unity saves.
        // Fields of other stand-in types (engine components) are all state and are copied too.
        internal static List<FieldInfo> Fields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
                {
                    bool stand = t.Assembly == engine;
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (stand ? true : (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
                            list.Add(f);
                    }
                }
                cache[type] = list;
                return list;
            }
        }

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializable(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable;
        }

        // Copies a saved value as Unity's copy does: Object references are remapped through map, plain data is copied.
        internal static object CloneValue(object v, IDictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CloneValue(e, map, depth + 1));
                return list;
            }
            if (t.Assembly == engine && t.IsValueType) return v;
            if (!t.IsSerializable || (t.Namespace != null && t.Namespace.StartsWith("System"))) return v;
            object clone = t.IsValueType ? v : New(t);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static void CopyFields(object from, object to, IDictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject root = CloneTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c && (!(c is Transform) || c is RectTransform)) SavedFields.CopyFields(c, pair.Value, map, 0);
                Transform t = root.transform;
                if (pose.HasValue)
                {
                    if (parent != null) Attach(t, parent);
                    t.position = pose.Value.pos;
                    t.rotation = pose.Value.rot;
                }
                else if (parent != null)
                {
                    Attach(t, parent);
                    if (worldPositionStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                }
                var all = new List<GameObject>();
                Lifecycle.CollectTree(root, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (!c.isDestroyed && g.activeInHierarchy) Lifecycle.Activate(c);
                return original is GameObject ? root : map[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.Construct(so.GetType());
                SavedFields.CopyFields(so, copy, null, 0);
                copy.name = so.name + "(Clone)";
                copy.Start();
                return copy;
            }
            // Other assets get a memberwise copy here, so any array, list or other reference field
            // stays shared with the original; in Unity, instantiating an asset such as a material
            // gives the copy its own data.
            Object plain = original.CloneShallow();
            plain.name = original.name + "(Clone)";
            return plain;
        }

        static void Attach(Transform t, Transform parent)
        {
            t.parentTransform = parent;
            parent.children.Add(t);
        }

        // Builds the GameObjects and empty components of the copy (no lifecycle yet), filling map original -> copy.
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { layer = src.layer, isStatic = src.isStatic, tag = src.tag };
            go.selfActive = src.selfActive;
            map[src] = go;
            if (src.transform is RectTransform) Transform.ReplaceWithRect(go);
            Transform st = src.transform, dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            map[st] = dt;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                Attach(cc.transform, dt);
            }
            return go;
        }
    }
}
