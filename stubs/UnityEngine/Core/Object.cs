// Stand-in for UnityEngine.Object: names, instance ids, Destroy (deferred) with "fake null",
// Instantiate (cloning) and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceId;

        readonly int m_InstanceId;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
        }

        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && (object)component.m_GameObject != null) return component.m_GameObject.name;
                return m_Name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && (object)component.m_GameObject != null) component.m_GameObject.name = value;
                else m_Name = value ?? "";
            }
        }

        public int GetInstanceID() => m_InstanceId;

        public override int GetHashCode() => m_InstanceId;

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            // A destroyed Object passed as other makes this test return false, because the
            // overloaded == treats it as null. Unity's own Equals also checks that other is not an
            // Object before returning false, so there two destroyed objects compare equal through
            // Equals.
            if (otherObject == null && other != null) return false;
            return CompareBaseObjects(this, otherObject);
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNullOrDestroyed(Object o) => (object)o == null || o.m_Destroyed;

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = IsNullOrDestroyed(a);
            bool bNull = IsNullOrDestroyed(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => !IsNullOrDestroyed(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);

        public static Object Instantiate(Object original)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return ObjectCloner.Clone(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return ObjectCloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in PlayerLoop.LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.m_Components)
                {
                    if (c.m_Destroyed) continue;
                    if (type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        // Copy of a non-GameObject object (textures and materials override it to copy their state).
        internal virtual Object CloneObject()
        {
            Object copy = (Object)Activator.CreateInstance(GetType(), true);
            copy.m_Name = m_Name;
            return copy;
        }

        // List look-ups by reference: Equals treats every destroyed object as null.
        internal static int IndexOfReference<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
                if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        internal static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            int index = IndexOfReference(list, item);
            if (index >= 0) list.RemoveAt(index);
        }

        internal string RawName { get { return m_Name; } set { m_Name = value ?? ""; } }
    }
}
