// Part of the stand-in for Unity's player loop: sends the lifecycle messages (Awake, OnEnable,
// OnDisable, OnDestroy, ...) by name to the most-derived declaration, and applies activation changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        bool wantsBool = name == "OnApplicationPause" || name == "OnApplicationFocus";
                        if (wantsBool ? ps.Length == 1 && ps[0].ParameterType == typeof(bool) : ps.Length == 0)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null) break;
                }
                s_Methods[(type, name)] = found;
                return found;
            }
        }

        // Calls the message if the script declares it; exceptions are logged like Unity does.
        internal static void Send(Object target, string name) => Send(target, name, false);

        internal static void Send(Object target, string name, bool argument)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // This stub starts a coroutine from any message that returns an IEnumerator, Awake and
            // OnEnable included; Unity runs Start as a coroutine but not Awake or OnEnable.
            if (result is IEnumerator routine && target is MonoBehaviour script) script.StartCoroutine(routine);
        }

        // The object became active in a scene: Awake (once) then OnEnable. As in Unity, a script also
        // gets OnApplicationPause(false) once, after its Awake.
        internal static void Activate(MonoBehaviour script)
        {
            if (script.m_Destroyed) return;
            bool starting = !script.m_Awoken;
            if (starting)
            {
                script.m_Awoken = true;
                Send(script, "Awake");
            }
            if (script.m_Enabled && !script.m_EnableCalled && !script.m_Destroyed && script.m_GameObject.IsLive)
            {
                script.m_EnableCalled = true;
                Send(script, "OnEnable");
            }
            if (starting && !script.m_Destroyed) Send(script, "OnApplicationPause", false);
        }

        // The object stopped being active: OnDisable; its coroutines stop.
        internal static void Deactivate(MonoBehaviour script)
        {
            PlayerLoop.StopCoroutines(script);
            if (!script.m_EnableCalled) return;
            script.m_EnableCalled = false;
            Send(script, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour script)
        {
            if (script.m_Destroyed || (object)script.m_GameObject == null || !script.m_GameObject.IsLive || !script.m_Awoken) return;
            if (script.m_Enabled && !script.m_EnableCalled)
            {
                script.m_EnableCalled = true;
                Send(script, "OnEnable");
            }
            else if (!script.m_Enabled && script.m_EnableCalled)
            {
                script.m_EnableCalled = false;
                Send(script, "OnDisable");
            }
        }

        // The GameObject and its descendants, parents before children.
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) AddSubtree(child.m_GameObject, list);
        }

        // Applies a change (activation, re-parenting) and sends the messages for every object of the
        // hierarchy whose live state changed.
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            List<GameObject> before = Subtree(root);
            List<bool> wasLive = new List<bool>(before.Count);
            foreach (GameObject go in before) wasLive.Add(go.IsLive);
            change();
            for (int i = 0; i < before.Count; i++)
            {
                GameObject go = before[i];
                bool isLive = go.IsLive;
                if (isLive == wasLive[i]) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour script) || script.m_Destroyed) continue;
                    if (isLive && go.IsLive) Activate(script);
                    else if (!isLive) Deactivate(script);
                }
            }
        }

        // Sends Awake/OnEnable to every script of a hierarchy that is live (after Instantiate).
        internal static void ActivateHierarchy(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour script && go.IsLive) Activate(script);
            }
        }
    }
}
