// Stand-in for Unity's player loop (not Unity API): the live objects and scripts, the frame order, messages found by name, coroutines, invokes, destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives a run by hand: nothing moves until RunFrame is called, and Reset clears every list
    /// between runs. Unlike Unity's loop, a frame runs no rendering or physics step, and a level
    /// load builds no scene objects, so only script messages, coroutines, invokes, destroys and
    /// level bookkeeping happen.
    /// </summary>
    internal static class PlayerLoop
    {
        const BindingFlags kMessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string methodName;
            public double time;
            public float repeatRate;
            public bool cancelled;
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_Destroys = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<string> s_LevelNames = new List<string>();
        static string s_PendingLevel;
        static AsyncOperation s_PendingLoad;
        static double s_FixedAccumulator;
        static bool s_QuitSent;

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            s_Objects.Remove(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        /// <summary>Takes the object, its children and their scripts out of the scene (a prefab: see EngineHost.AddResource).</summary>
        internal static void TakeOut(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                s_Objects.Remove(t.m_GameObject);
                s_Behaviours.RemoveAll(mb => mb.m_GameObject == t.m_GameObject);
            }
        }

        /// <summary>A copy of the live objects, in the order they were made.</summary>
        internal static GameObject[] LiveObjects()
        {
            return s_Objects.ToArray();
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            MethodInfo withoutArgs = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(kMessageFlags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == argCount && found == null)
                    {
                        found = m;
                    }
                    else if (count == 0 && withoutArgs == null)
                    {
                        withoutArgs = m;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? withoutArgs;
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a method of the script by name, as Unity sends messages; exceptions are logged. False when it has no such method.</summary>
        internal static bool SendMessageTo(MonoBehaviour mb, string methodName)
        {
            return Call(mb, FindMethod(mb.GetType(), methodName, 0), null);
        }

        internal static bool SendMessageTo(MonoBehaviour mb, string methodName, object value)
        {
            return Call(mb, FindMethod(mb.GetType(), methodName, 1), value);
        }

        static bool Call(MonoBehaviour mb, MethodInfo method, object value)
        {
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                // Unity lets only some messages, such as Start, be coroutines; here any message
                // whose method returns an IEnumerator starts one, unless the script was destroyed
                // during the call.
                IEnumerator routine = method.Invoke(mb, args) as IEnumerator;
                if (routine != null && !mb.m_Destroyed)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// Calls a method by name and gives back its result (for StartCoroutine by name). An object[] value whose
        /// length matches the method's parameters is spread over them.
        /// </summary>
        internal static object InvokeMethod(MonoBehaviour mb, string methodName, object value)
        {
            object[] spread = value as object[];
            MethodInfo method = spread != null ? FindMethod(mb.GetType(), methodName, spread.Length) : null;
            if (method == null || method.GetParameters().Length != spread.Length
                || (spread.Length == 1 && method.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                spread = null;
                method = FindMethod(mb.GetType(), methodName, value == null ? 0 : 1);
            }
            if (method == null)
            {
                return null;
            }
            object[] args = spread ?? (method.GetParameters().Length == 0 ? null : new object[] { value });
            try
            {
                return method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == owner && c.m_Routine == routine)
                {
                    c.Stop();
                }
            }
        }

        /// <summary>Stops the owner's coroutines: all of them, or those started by the method name.</summary>
        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (ReferenceEquals(c.m_Owner, owner) && (methodName == null || c.m_MethodName == methodName))
                {
                    c.Stop();
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy))
                {
                    c.Stop();
                }
                if (c.IsReady())
                {
                    c.Step();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, time = Time.s_Time + time, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
                {
                    e.cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (!e.cancelled && ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
                {
                    return true;
                }
            }
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled || e.owner.m_Destroyed || Time.s_Time < e.time)
                {
                    continue;
                }
                if (e.repeatRate > 0f)
                {
                    e.time += e.repeatRate;
                }
                else
                {
                    e.cancelled = true;
                }
                SendMessageTo(e.owner, e.methodName);
            }
            s_Invokes.RemoveAll(e => e.cancelled || e.owner.m_Destroyed);
        }

        // ---- destroys ----

        internal static void ScheduleDestroy(Object obj)
        {
            s_Destroys.Add(obj);
        }

        static void RunDestroys()
        {
            Object[] due = s_Destroys.ToArray();
            s_Destroys.Clear();
            foreach (Object target in due)
            {
                if (!target.m_Destroyed)
                {
                    target.DestroyNow();
                }
            }
        }

        // ---- levels ----

        /// <summary>Asks for a level load at the end of the frame.</summary>
        internal static AsyncOperation RequestLoad(string name)
        {
            s_PendingLevel = name;
            s_PendingLoad = new AsyncOperation();
            return s_PendingLoad;
        }

        /// <summary>
        /// For an index not yet loaded, the name here is the index as text, where Unity reads level
        /// names from the build settings.
        /// </summary>
        internal static string LevelName(int index)
        {
            return index < s_LevelNames.Count ? s_LevelNames[index] : index.ToString();
        }

        /// <summary>Destroys the root objects not kept with DontDestroyOnLoad, then sends OnLevelWasLoaded.</summary>
        internal static void LoadLevelNow(string name)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad)
                {
                    go.DestroyNow();
                }
            }
            // Indexes are given here in the order names are first loaded, starting at 0, not taken
            // from Unity's build settings.
            int index = s_LevelNames.IndexOf(name);
            if (index < 0)
            {
                s_LevelNames.Add(name);
                index = s_LevelNames.Count - 1;
            }
            Application.s_LoadedLevelName = name;
            Application.s_LoadedLevel = index;
            Time.s_LevelLoadTime = Time.s_Time;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    SendMessageTo(mb, "OnLevelWasLoaded", index);
                }
            }
        }

        static void RunPendingLoad()
        {
            if (s_PendingLevel == null)
            {
                return;
            }
            string name = s_PendingLevel;
            AsyncOperation op = s_PendingLoad;
            if (!op.allowSceneActivation)
            {
                op.m_Progress = 0.9f;
                return;
            }
            s_PendingLevel = null;
            s_PendingLoad = null;
            LoadLevelNow(name);
            op.m_IsDone = true;
        }

        // ---- the frame ----

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_EnabledCalled && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    SendMessageTo(mb, "Start");
                }
            }
        }

        static void SendToLive(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_EnabledCalled && mb.m_Started && !mb.m_Destroyed)
                {
                    SendMessageTo(mb, message);
                }
            }
        }

        /// <summary>Runs one frame: time, FixedUpdate, Start, Update, invokes, coroutines, LateUpdate, OnGUI, destroys, level load.</summary>
        internal static void RunFrame()
        {
            Time.Advance();
            RunStarts();
            s_FixedAccumulator += Time.s_DeltaTime;
            while (s_FixedAccumulator >= Time.kFixedDeltaTime)
            {
                s_FixedAccumulator -= Time.kFixedDeltaTime;
                Time.s_InFixedStep = true;
                SendToLive("FixedUpdate");
                Time.s_InFixedStep = false;
            }
            RunStarts();
            SendToLive("Update");
            RunInvokes();
            RunCoroutines();
            SendToLive("LateUpdate");
            // Sent once per frame here; Unity calls OnGUI at least twice a frame, for layout and
            // for repaint, and again for input events.
            SendToLive("OnGUI");
            RunDestroys();
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            RunPendingLoad();
        }

        /// <summary>Sends OnApplicationQuit once, when the run ends after Application.Quit.</summary>
        internal static void SendQuit()
        {
            if (s_QuitSent)
            {
                return;
            }
            s_QuitSent = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed)
                {
                    SendMessageTo(mb, "OnApplicationQuit");
                }
            }
        }

        /// <summary>Destroys every object at once and forgets all scheduled work.</summary>
        internal static void Reset()
        {
            // OnDestroy may make new objects (a singleton read while its owner goes); they go too.
            for (int pass = 0; pass < 10 && s_Objects.Exists(go => !go.m_Destroyed); pass++)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.parent == null)
                    {
                        go.DestroyNow();
                    }
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_LevelNames.Clear();
            s_PendingLevel = null;
            s_PendingLoad = null;
            s_FixedAccumulator = 0;
            s_QuitSent = false;
        }
    }
}
