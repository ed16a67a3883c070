// Stand-in for the Unity thread helper's UnityThreadHelper: threads really run, and work dispatched to the main thread runs in the next frame's Update; the helper object carries the game's DontDestroyOnLoad component, so it outlives the game's scene changes (LoadLevelMgr.DestroyScene) as the game's own persistent objects do.
using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// The helper object whose Update runs the work queued on <see cref="Dispatcher"/>.
/// </summary>
public class UnityThreadHelper : MonoBehaviour
{
    private static readonly object s_SyncRoot = new object();
    private static readonly UnityThreading.Dispatcher s_Dispatcher = new UnityThreading.Dispatcher();
    private static UnityThreadHelper s_Instance;

    /// <summary>
    /// The main-thread queue; it can be filled from any thread.
    /// </summary>
    public static UnityThreading.Dispatcher Dispatcher
    {
        get { return s_Dispatcher; }
    }

    /// <summary>
    /// Creates the helper object unless it is there; call it on the main thread before work is
    /// dispatched. The helper is kept across level loads unless dontDestroyOnLoad is false.
    /// </summary>
    public static void EnsureHelper(bool dontDestroyOnLoad = true)
    {
        lock (s_SyncRoot)
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("[UnityThreadHelper]");
                if (dontDestroyOnLoad)
                {
                    go.DontDestroyOnLoad();
                }
                s_Instance = go.AddComponent<UnityThreadHelper>();
            }
        }
    }

    /// <summary>
    /// Runs action on a new background thread, started at once.
    /// </summary>
    public static Thread CreateThread(Action action)
    {
        Thread thread = new Thread(() => action());
        thread.IsBackground = true;
        thread.Start();
        return thread;
    }

    private void Update()
    {
        s_Dispatcher.ProcessTasks();
    }

    private void OnDestroy()
    {
        lock (s_SyncRoot)
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }
    }
}
