// Stand-in for UnityEngine.MonoBehaviour: the script base class; its messages, coroutines and invokes run on the frames of PlayerLoop.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, its messages, coroutines and invokes advance only when PlayerLoop.RunFrame
    /// runs, and this stub lacks Unity's parameterless IsInvoking and useGUILayout.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledCalled;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>Sends Awake the first time the object is active, then OnEnable if enabled.</summary>
        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                PlayerLoop.SendMessageTo(this, "Awake");
            }
            if (!m_Destroyed)
            {
                RefreshEnabled();
            }
        }

        /// <summary>Sends OnEnable or OnDisable when the enabled-and-active state has changed.</summary>
        internal void RefreshEnabled()
        {
            bool live = m_Enabled && m_Awoken && !m_Destroyed && m_GameObject.m_ActiveCached;
            if (live && !m_EnabledCalled)
            {
                m_EnabledCalled = true;
                PlayerLoop.SendMessageTo(this, "OnEnable");
            }
            else if (!live && m_EnabledCalled)
            {
                m_EnabledCalled = false;
                PlayerLoop.SendMessageTo(this, "OnDisable");
            }
        }

        /// <summary>Ends the script: OnDisable, OnDestroy, and its coroutines and invokes stop.</summary>
        internal void Shutdown()
        {
            if (m_EnabledCalled)
            {
                m_EnabledCalled = false;
                PlayerLoop.SendMessageTo(this, "OnDisable");
            }
            if (m_Awoken)
            {
                PlayerLoop.SendMessageTo(this, "OnDestroy");
            }
            PlayerLoop.StopCoroutines(this, null);
            PlayerLoop.CancelInvokes(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = PlayerLoop.InvokeMethod(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoop.StopCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                PlayerLoop.StopCoroutine(this, routine.m_Routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            PlayerLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return PlayerLoop.IsInvoking(this, methodName);
        }
    }
}
