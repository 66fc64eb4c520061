// Part of the stand-in for UnityEngine.Object.Instantiate: clones a hierarchy with its components and
// their serialized fields (public and [SerializeField]), re-pointing references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            Object clone;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject go) clone = CloneHierarchy(go, parent, map);
            else if (original is Component component)
            {
                CloneHierarchy(component.m_GameObject, parent, map);
                return (Object)map[component];
            }
            else if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, map, typeof(ScriptableObject));
                Lifecycle.Send(copy, "Awake");
                copy.m_EnableCalled = true;
                Lifecycle.Send(copy, "OnEnable");
                clone = copy;
            }
            else clone = original.CloneObject();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            // While it is being built the copy is an asset, so no script gets a call yet.
            copy.m_IsAsset = true;
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            CopyObjects(original, copy, map, pairs);
            foreach ((Component from, Component to) in pairs)
            {
                if (from is Transform) continue;
                if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
                CopyFields(from, to, map, null);
            }
            if ((object)parent != null) copy.m_Transform.SetParentRaw(parent);
            copy.m_IsAsset = false;
            Lifecycle.ActivateHierarchy(copy);
            return copy;
        }

        static void CopyObjects(GameObject from, GameObject to, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            map[from] = to;
            to.m_ActiveSelf = from.m_ActiveSelf;
            to.layer = from.layer;
            foreach (Component c in from.m_Components)
            {
                Component copy;
                if (c is Transform t)
                {
                    copy = t is RectTransform ? to.UseRectTransform() : to.m_Transform;
                    to.m_Transform.CopyFrom(t);
                }
                else copy = to.AddComponentRaw(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in from.m_Transform.m_Children)
            {
                GameObject childCopy = new GameObject(child.m_GameObject.name);
                childCopy.m_Transform.SetParentRaw(to.m_Transform);
                CopyObjects(child.m_GameObject, childCopy, map, pairs);
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // Copies the serialized fields declared below 'stop' (the engine base classes when stop is null).
        static void CopyFields(object from, object to, Dictionary<object, object> map, Type stop)
        {
            CopyFields(from, to, map, stop, 0);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, Type stop, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != stop; t = t.BaseType)
            {
                if (stop == null && IsEngineBase(t)) break;
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (!IsSerialized(f)) continue;
                    object value = CopyValue(f.GetValue(from), f.FieldType, map, depth);
                    if (!ReferenceEquals(value, Skip)) f.SetValue(to, value);
                }
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
                || t == typeof(ScriptableObject);
        }

        // The field types Unity serializes: engine objects (by reference), values, strings, one-dimensional
        // arrays and List<T> of those, and [Serializable] classes of the app or plug-ins.
        static bool IsSupported(Type type)
        {
            // Every value type passes here and is copied whole, whereas Unity skips a struct of
            // the app that lacks [Serializable].
            if (typeof(Object).IsAssignableFrom(type) || type.IsValueType || type == typeof(string)) return true;
            // Unity does not serialize an array or List<T> whose element is itself an array or
            // List<T>, but this check accepts such nested collections and the clone copies them.
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSupported(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSupported(type.GetGenericArguments()[0]);
            return IsSerializableClass(type);
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (!IsSupported(type)) return Skip;
            // A null field stays null in the clone here; Unity's serializer has no null for a
            // [Serializable] class, List<T> or array field, so after Instantiate in Unity such a
            // field holds a new empty object or an empty collection instead.
            if (value == null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return map.TryGetValue(value, out object mapped) ? mapped : value;
            if (type.IsValueType || type == typeof(string)) return value;
            if (depth >= MaxDepth) return Skip;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array source = (Array)value;
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            // A [Serializable] class: like Unity, a new object of the field's declared type with its fields copied.
            object result = NewInstance(type);
            CopyFields(value, result, map, typeof(object), depth + 1);
            return result;
        }

        // A [Serializable] class of the app or a plug-in (not a framework collection or System.Object).
        static bool IsSerializableClass(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition) return false;
            if (type.Assembly == typeof(object).Assembly) return false;
            string ns = type.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object NewInstance(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
