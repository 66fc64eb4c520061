// HOST API (not Unity's): the stand-in for the engine's player loop. The Player and the tests run
// frames with it: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, pending destroys,
// then simulated time advances by 1/30 s. It also holds the scene (live GameObjects), makes prefabs
// and sends the application messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();
        static bool s_InFrame;

        struct PendingDestroy
        {
            public Object target;
            public float time;
        }

        // Set by Application.Quit().
        public static bool QuitRequested { get; set; }

        // The live root GameObjects of the scene (prefab assets excluded).
        public static GameObject[] SceneObjects
        {
            get
            {
                List<GameObject> roots = new List<GameObject>();
                foreach (GameObject go in s_GameObjects)
                    if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_IsAsset) roots.Add(go);
                return roots.ToArray();
            }
        }

        public static void RunFrame()
        {
            s_InFrame = true;
            try
            {
                RunFrameSteps();
            }
            finally
            {
                s_InFrame = false;
            }
            Time.Advance();
        }

        static void RunFrameSteps()
        {
            // Start, before the first Update of each enabled script.
            foreach (MonoBehaviour script in s_Scripts.ToArray())
            {
                if (script.m_Started || !IsRunning(script)) continue;
                script.m_Started = true;
                Lifecycle.Send(script, "Start");
            }

            foreach (MonoBehaviour script in s_Scripts.ToArray())
                if (script.m_Started && IsRunning(script)) Lifecycle.Send(script, "Update");

            StepCoroutines(false);

            foreach (MonoBehaviour script in s_Scripts.ToArray())
                if (script.m_Started && IsRunning(script)) Lifecycle.Send(script, "LateUpdate");

            StepCoroutines(true);

            // Pending destroys run after the end-of-frame coroutines, so a coroutine resumed by
            // WaitForEndOfFrame still finds an object destroyed with no delay earlier in the
            // frame; Unity destroys such objects before rendering, which comes before the end of
            // the frame.
            ProcessDestroys();

            s_Scripts.RemoveAll(s => s.m_Destroyed);
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
        }

        // Runs frames until cond() is true (checked before each frame); false if maxFrames ran out.
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                RunFrame();
            }
            return cond();
        }

        // A fresh scene: every object is destroyed (OnDisable/OnDestroy for the live ones), and time,
        // coroutines, the PlayerPrefs cache and the HOST records are cleared.
        public static void Reset()
        {
            // Scene objects first (with their messages), then prefab assets; again for any object
            // that an OnDisable/OnDestroy created.
            for (int pass = 0; pass < 10 && s_GameObjects.Exists(g => !g.m_Destroyed); pass++)
            {
                foreach (GameObject go in SceneObjects) DestroyNow(go);
                foreach (GameObject go in s_GameObjects.ToArray())
                    if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            foreach (Coroutine c in s_Coroutines) Finish(c);
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_Scripts.Clear();
            s_GameObjects.Clear();
            Time.ResetTime();
            PlayerPrefs.ClearCache();
            QuitRequested = false;
            Application.OpenedUrls.Clear();
            RenderTexture.active = null;
        }

        // The hierarchy becomes an asset: its scripts get no more lifecycle calls, it is not found by
        // FindObjectOfType or GameObject.Find, and Instantiate of it gives a live copy.
        public static GameObject MakePrefab(GameObject go)
        {
            go.m_Transform.SetParentRaw(null);
            foreach (GameObject g in Lifecycle.Subtree(go))
            {
                foreach (Component c in g.m_Components)
                {
                    if (!(c is MonoBehaviour script)) continue;
                    StopCoroutines(script);
                    script.m_EnableCalled = false;
                }
            }
            go.m_IsAsset = true;
            return go;
        }

        public static void SendApplicationPause(bool paused) => SendToLive("OnApplicationPause", paused);

        public static void SendApplicationFocus(bool focused) => SendToLive("OnApplicationFocus", focused);

        static void SendToLive(string message, bool argument)
        {
            foreach (MonoBehaviour script in s_Scripts.ToArray())
                if (!script.m_Destroyed && script.m_Awoken && script.m_GameObject.IsLive) Lifecycle.Send(script, message, argument);
        }

        static bool IsRunning(MonoBehaviour script)
        {
            return !script.m_Destroyed && script.m_Enabled && script.m_Awoken && script.m_GameObject.IsLive;
        }

        // Scene registry

        internal static void Register(GameObject go) => s_GameObjects.Add(go);

        internal static void Register(MonoBehaviour script) => s_Scripts.Add(script);

        // GameObjects in the scene (not prefab assets, not destroyed).
        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.IsLive) yield return go;
        }

        // Destroy

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_PendingDestroys.Add(new PendingDestroy { target = target, time = Time.time + Math.Max(delay, 0f) });
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                int index = s_PendingDestroys.FindIndex(p => p.time <= Time.time);
                if (index < 0) return;
                Object target = s_PendingDestroys[index].target;
                s_PendingDestroys.RemoveAt(index);
                DestroyNow(target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.m_Destroyed) return;
            // A Transform is left alone without any message here, while Unity refuses to destroy
            // it and logs an error.
            if (target is GameObject go) DestroyGameObject(go);
            else if (target is Transform) return;
            else if (target is Component component) DestroyComponent(component);
            else if (target is ScriptableObject so)
            {
                if (so.m_EnableCalled)
                {
                    so.m_EnableCalled = false;
                    Lifecycle.Send(so, "OnDisable");
                }
                Lifecycle.Send(so, "OnDestroy");
                so.m_Destroyed = true;
            }
            else target.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = Lifecycle.Subtree(go);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour script) Lifecycle.Deactivate(script);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour script && script.m_Awoken && !script.m_Destroyed) Lifecycle.Send(script, "OnDestroy");
            go.m_Transform.SetParentRaw(null);
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour script)
            {
                Lifecycle.Deactivate(script);
                if (script.m_Awoken) Lifecycle.Send(script, "OnDestroy");
            }
            component.m_Destroyed = true;
            if ((object)component.m_GameObject != null) Object.RemoveReference(component.m_GameObject.m_Components, component);
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if ((object)co.m_Owner == owner) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            co.m_Wait = null;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object value = top.Current;
                if (value is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting) continue;
                }
                else if (value is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                else if (value is Coroutine other && other.m_Done)
                {
                    continue;
                }
                co.m_Wait = value;
                co.m_ResumeFrame = s_InFrame ? Time.frameCount + 1 : Time.frameCount;
                if (value is WaitForSeconds wait) co.m_WaitUntil = Time.time + wait.m_Seconds;
                return;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || !owner.m_GameObject.IsLive) Finish(co);
                else if (IsReady(co, endOfFrame)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object wait = co.m_Wait;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount < co.m_ResumeFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            if (wait is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (wait is AsyncOperation op) return op.isDone;
            if (wait is Coroutine other) return other.m_Done;
            return true;
        }
    }
}
