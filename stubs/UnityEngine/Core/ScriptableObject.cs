// Stand-in for UnityEngine.ScriptableObject: data objects created with CreateInstance
// (Awake and OnEnable at creation, OnDisable and OnDestroy at Destroy).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool m_EnableCalled;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.Send(instance, "Awake");
            instance.m_EnableCalled = true;
            Lifecycle.Send(instance, "OnEnable");
            return instance;
        }
    }
}
