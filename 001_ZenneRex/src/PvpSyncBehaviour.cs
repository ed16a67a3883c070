/*
 * Runs Unity-style coroutines and Invoke calls on a fixed logical clock instead of Unity's
 * scheduler, and keeps static integer ids for behaviours and their GameObjects so they can be
 * found by number. While NeedSync is true, StartCoroutine, Invoke and related calls only record
 * work and register this behaviour with PvpEngine. The interface methods UpdateCoroutine and
 * UpdateInvoke then advance that work by PvpTime.deltaTime, one logical frame per call. While
 * NeedSync is false, each overridden call passes straight to the MonoBehaviour base method.
 * Coroutine state is per instance, except for a static map from each tracked iterator to its
 * owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// PvpSyncBehaviour is a derived class of MonoBehaviour. 
// It enables us to have test game play which is deterministic. It replaces
// some apis of MonoBehaviour and added some similar apis like:
//
// PvpSyncBehaviour.StartCoroutine
// PvpSyncBehaviour.InvokeRepeating
// PvpSyncBehaviour.Invoke
// PvpSyncBehaviour.CancelInvoke.
public class PvpSyncBehaviour : MonoBehaviour, IPvpUpdateInterface
{
    private bool _needSync = true;
    public bool NeedSync { get { return _needSync; } set { _needSync = value; } }

    /// <summary>
    /// The four maps form two-way pairs that AssignID fills side by side; in the shown code only
    /// ResetMono removes entries, so ids of destroyed objects stay mapped until it runs.
    /// </summary>
    private static readonly Dictionary<int, PvpSyncBehaviour> _Id2Mono = new Dictionary<int, PvpSyncBehaviour>();
    private static readonly Dictionary<PvpSyncBehaviour, int> _Mono2Id = new Dictionary<PvpSyncBehaviour, int>();
    private static readonly Dictionary<GameObject, int> _Go2Id = new Dictionary<GameObject, int>();
    private static readonly Dictionary<int, GameObject> _Id2Go = new Dictionary<int, GameObject>();

    /// <summary>
    /// Both counters restart at 0 and are pre-incremented, so the first ids are 1 and 0 means none.
    /// A MonoID of 0 means not yet assigned or NeedSync off, and GetGoID returns 0 for an unknown
    /// object.
    /// </summary>
    public static int LastMonoID { get; private set; }
    private static int __goID = 0;
    private int _monoID = 0;
    /// <summary>
    /// Reading MonoID can register the behaviour, because the getter runs AssignID.
    /// </summary>
    public int MonoID 
    { 
        get 
        {
            AssignID();
            return _monoID;
        }
    }

    private bool _started = false;

    public string MonoDebugStr { get; private set; }

    /// <summary>
    /// Does work only while _monoID is 0, so later calls from Awake or MonoID are no-ops. ResetMono
    /// does not reset this field, so a behaviour that already had an id keeps its old number and is
    /// not re-added. All behaviours on one GameObject share its GO id: right after a reset, two on
    /// the same object get monoIDs 1 and 2, and both map to GO id 1.
    /// </summary>
    private void AssignID()
    {

        if (NeedSync)
        {
            if (_monoID == 0)
            {
                if (!_Mono2Id.ContainsKey(this))
                {
                    LastMonoID += 1;
                    _monoID = LastMonoID;
                    _Id2Mono.Add(_monoID, this);
                    _Mono2Id.Add(this, _monoID);
                }

                var go = gameObject;
                if (!_Go2Id.ContainsKey(go))
                {
                    var id = ++__goID;
                    _Go2Id.Add(go, id);
                    _Id2Go.Add(id, go);
                }

                MonoDebugStr = "GO:" + go.GetPath() + " GOID:" + go.GetGoID() + " MonoType:" + GetType() + " MONOID:" + _monoID;
            }
        }
    }

    /// <summary>
    /// Awake is not virtual; subclasses put setup in RealAwake, which runs after the id is
    /// assigned.
    /// </summary>
    protected void Awake()
    {
        AssignID();
        RealAwake();
    }

    protected virtual void RealAwake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Unknown ids, or ids cleared by ResetMono, give null here and in GetGo.
    /// </summary>
    public static PvpSyncBehaviour GetMono(int monoID)
    {
        PvpSyncBehaviour mono = null;
        if (_Id2Mono.ContainsKey(monoID))
        {
            mono = _Id2Mono[monoID];
        }
        return mono;
    }

    public static GameObject GetGo(int goId)
    {
        GameObject go = null;
        if (_Id2Go.ContainsKey(goId))
        {
            go = _Id2Go[goId];
        }
        return go;
    }

    public static int GetGoID(GameObject go)
    {
        if (_Go2Id.ContainsKey(go))
        {
            return _Go2Id[go];
        }
        return 0;
    }

    public static void ResetMono()
    {
        LastMonoID = 0;
        __goID = 0;
        _Id2Mono.Clear();
        _Mono2Id.Clear();
        _Go2Id.Clear();
        _Id2Go.Clear();
    }

    protected enum OverrideStatus
    {
        Unknown,
        NotOverridden,
        Overridden,
    }

    /// <summary>
    /// One logical coroutine together with the coroutines it waits on. Only the top iterator is
    /// advanced. A coroutine it yields is pushed above it, so the parent continues only after the
    /// child finishes and is popped.
    /// </summary>
    private class TaskStack
    {
        public Stack<IEnumerator> stack = new Stack<IEnumerator>();
    }

    private class NamedTask
    {
        public string method;
        public IEnumerator task;
    }

    /// <summary>
    /// waited grows by PvpTime.deltaTime each frame; the stack returns to running once waited
    /// exceeds seconds.
    /// </summary>
    private class WaitingTask
    {
        public TaskStack taskStack;
        public float seconds;
        public float waited;
    }

    // Id is the Coroutine object returned by Unity's StartCoroutine
    private class PvpCoroutine
    {
        /// <summary>
        /// current is the value from the first MoveNext, made when the coroutine was started; the
        /// first scheduled step consumes it instead of advancing again.
        /// </summary>
        public IEnumerator task;
        public object current;
    }

    /// <summary>
    /// These hold coroutines that were started but not yet scheduled. The list keeps start order,
    /// which IsPaiallelCoroutine relies on, and every shown add or remove changes both together.
    /// </summary>
    private Dictionary<Coroutine, PvpCoroutine> _Coroutines = new Dictionary<Coroutine, PvpCoroutine>();
    private List<Coroutine> _SortedCoroutines = new List<Coroutine>();
    /// <summary>
    /// _Runnings are the stacks stepped each frame; _Waitings hold stacks paused on a positive
    /// WaitForSeconds.
    /// </summary>
    private List<TaskStack> _Runnings = new List<TaskStack>();
    private List<WaitingTask> _Waitings = new List<WaitingTask>();

    // save the name of the task, it is easy to stop the task
    private List<NamedTask> _NamedTasks = new List<NamedTask>();

    /// <summary>
    /// Values an iterator has already produced; the next step uses one of these before calling
    /// MoveNext again.
    /// </summary>
    private Dictionary<IEnumerator, object> _IterValue = new Dictionary<IEnumerator, object>();
    /// <summary>
    /// Shared by all instances: every sync-tracked iterator mapped to its owner. StartCoroutine
    /// uses it to refuse an iterator already started anywhere, and CurrentTasksNumber counts it.
    /// </summary>
    private static Dictionary<IEnumerator, MonoBehaviour> _AllIters = new Dictionary<IEnumerator, MonoBehaviour>();
    /// <summary>
    /// Scratch list for ClearCoroutines, emptied after each use.
    /// </summary>
    private List<IEnumerator> toRemove = new List<IEnumerator>();

    /// <summary>
    /// Schedule for one method name: a countdown delay, then a repeat interval. mbActive false
    /// tells UpdateInvoke to drop the entry.
    /// </summary>
    private class InvokeInfo
    {
        float mDelayTime;
        float mIntervalTime;
        float mDeltaTime;
        bool mbActive;

        private MonoBehaviour mono;
        private MethodInfo mi;

        public InvokeInfo(MonoBehaviour mono)
        {
            this.mono = mono;
        }

		/// <summary>
		/// The MethodInfo is looked up on the first call and cached. Methods returning IEnumerator
		/// are refused, and the call passes no arguments, so the target must take none. Returns
		/// false if the behaviour is destroyed (Unity's null check) or no method is found.
		/// </summary>
		private bool _Invoke(string methodName)
        {
            if (mono == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(methodName))
            {
                return false;
            }

            if (mi == null)
            {
                var found = mono.GetType().GetMethod(methodName, PvpExtensions.kBindingFlags);
                if (found == null || found.ReturnType == typeof(IEnumerator))
                    return false;
                this.mi = found;
            }
            mi.Invoke(mono, null);
            return true;
        }

		// Cancels all Invoke calls on this MonoBehaviour.
		public void CancelInvoke()
		{
            mbActive = false;
		}

		public void Invoke(float time)
		{
			// A repeat rate of 0 marks a one-shot call, which is cancelled as it fires.
			InvokeRepeating (time, 0.0f);
		}

		/// <summary>
		/// mDeltaTime starts equal to repeatRate, so the first call fires on the frame the delay
		/// runs out rather than one interval later. Calling this again on an existing entry re-arms
		/// it with the new timing.
		/// </summary>
		public void InvokeRepeating(float time, float repeatRate)
		{
			mbActive = true;
            mDelayTime = time;
            mDeltaTime = repeatRate;
            mIntervalTime = repeatRate;
		}

		// Is any invoke pending on this MonoBehaviour?
		public bool IsInvoking()
		{
			return mbActive;
		}

        /// <summary>
        /// Returns false when the entry should be removed. The delay counts down first; once it is
        /// at or below zero, mDeltaTime starts growing in that same call. With deltaTime 0.25, time
        /// 0.5 and repeatRate 0.5, frame 1 leaves the delay at 0.25. Frame 2 brings it to 0 and
        /// mDeltaTime to 0.75, which is at least 0.5, so the method fires and mDeltaTime resets to
        /// 0. It then fires again on frames 4, 6 and so on.
        /// </summary>
        public bool Update(string methodName, float deltaTime)
        {
            if (!mbActive)
                return false;

            mDelayTime -= deltaTime;
            if (mDelayTime > 0)
                return true;

            mDeltaTime += deltaTime;
            if (mDeltaTime < mIntervalTime)
                return true;
            mDeltaTime = 0;

            // A one-shot entry is cancelled before the method runs, so an Invoke of the same name
            // from inside that method re-arms it, and the true return keeps the entry.
            if (mIntervalTime == 0)
            {
                CancelInvoke();
            }

            if (!_Invoke(methodName))
            {
                return false;
            }

            return mbActive;
        }

    }

    /// <summary>
    /// While UpdateInvoke is enumerating mInvokeMethods, adding to it would throw, so names first
    /// scheduled then go to addingInvokeMethods and are merged at the start of the next
    /// UpdateInvoke.
    /// </summary>
    private Dictionary<string, InvokeInfo> mInvokeMethods = new Dictionary<string, InvokeInfo>();
    private Dictionary<string, InvokeInfo> addingInvokeMethods = new Dictionary<string, InvokeInfo>();
    private List<string> finishedMethods = new List<string>();
    private bool isUpdateing = false;
    private bool _registeredUpdateInvoke = false;

    /// <summary>
    /// Handles one logical frame of coroutines. The first pass ticks waits and steps every running
    /// stack once. The start phase then turns pending coroutines into new stacks, and the loop
    /// repeats over only those stacks so each takes its first step this frame. Coroutines started
    /// during a step are pending too and are picked up by the same call; the loop ends when a start
    /// phase adds nothing.
    /// </summary>
    void IPvpUpdateInterface.UpdateCoroutine()
    {
        int newStarts = 0;

        while (true)
        {
            if (newStarts == 0)
            {
                for (int i=0; i< _Waitings.Count; ++i)
                {
                    var item = _Waitings[i];
                    item.waited += PvpTime.deltaTime;
                    // The test is strictly greater. With deltaTime 0.25, a 0.5 s wait reaches
                    // 0.25, then 0.5 (not enough), then 0.75, so the stack resumes on the third
                    // frame. The stack is appended to _Runnings and stepped in this same pass.
                    if (item.waited > item.seconds)
                    {
                        _Waitings.RemoveAt(i--);
                        _Runnings.Add(item.taskStack);
                    }
                }
            }

            // On a repeat pass, only the last newStarts stacks, the ones just added, are stepped.
            for (int i = newStarts > 0 ? _Runnings.Count - newStarts : 0; i < _Runnings.Count; ++i)
            {
                var taskStack = _Runnings[i];

                if (taskStack.stack.Count > 0)
                {
                    var task = taskStack.stack.Peek();

                    object current = null;
                    // A stored value is used once, and the iterator is not moved on this step.
                    if (_IterValue.ContainsKey(task))
                    {
                        current = _IterValue[task];
                        _IterValue.Remove(task);
                    }
                    else if (task.MoveNext())
                    {
                        current = task.Current;
                    }
                    else 
                    {
                        // A finished iterator is popped and unregistered; the parent under it, if
                        // any, gets no step until the next frame.
                        if (taskStack.stack.Count > 0)
                        {
                            taskStack.stack.Pop();
                        }

                        _AllIters.Remove(task);
                        RemoveTaskName(task);
                    }

                    // Only a positive wait moves the stack to _Waitings; a wait of zero or less
                    // leaves it running, to step again next frame.
                    if (current is WaitForSeconds)
                    {
                        var seconds = current as WaitForSeconds;
                        float fseconds = seconds.GetTime();
                        if (fseconds > 0)
                        {
                            // RemoveAt(i--) keeps the index on the element that moved into slot i.
                            _Runnings.RemoveAt(i--);
                            var waitItem = new WaitingTask();
                            waitItem.taskStack = taskStack;
                            waitItem.seconds = fseconds;
                            waitItem.waited = 0;
                            _Waitings.Add(waitItem);
                        }
                    }
                    else if (current is UnityEngine.Coroutine)
                    {
                        // from id to coroutine
                        var coroutine = _Coroutines[(UnityEngine.Coroutine)current];
                        // The yielded handle must still be pending in this behaviour, or the
                        // lookup above throws. The child gets its first value stored, leaves
                        // pending so the start phase won't also run it alone, and is pushed here;
                        // it takes its first step in the next call.
                        _IterValue.Add(coroutine.task, coroutine.current);

                        _Coroutines.Remove((UnityEngine.Coroutine)current);
                        _SortedCoroutines.Remove((UnityEngine.Coroutine)current);

                        taskStack.stack.Push(coroutine.task);
                    }
                }
                else
                {
                    // A stack emptied by StopCoroutine is dropped here.
                    _Runnings.RemoveAt(i--);
                }
            }

            newStarts = 0;

            // add new tasks to the existing tasks
            if (_SortedCoroutines.Count > 0)
            {
                var toRemove = new List<Coroutine>();

                // from unity id to real coroutine
                for (int i = 0; i < _SortedCoroutines.Count; ++i)
                {
                    // A pending coroutine that a later one yields stays pending until that one
                    // reaches it.
                    if (IsPaiallelCoroutine(i))
                    {
                        var coroutineId = _SortedCoroutines[i];
                        var coroutine = _Coroutines[coroutineId];

                        _IterValue.Add(coroutine.task, coroutine.current);


                        var taskStack = new TaskStack();
                        taskStack.stack.Push(coroutine.task);
                        _Runnings.Add(taskStack);

                        toRemove.Add(coroutineId);
                        newStarts++;
                    }
                }

                for (int i = 0; i < toRemove.Count; ++i)
                {
                    var id = toRemove[i];
                    _SortedCoroutines.Remove(id);
                    _Coroutines.Remove(id);
                }

                // Repeat so the new stacks take their first step this frame.
                if (newStarts > 0)
                    continue;
            }
            break;
        }
    }

    /// <summary>
    /// Adds the entries queued during the previous pass, ticks each one by PvpTime.deltaTime, and
    /// then drops those whose Update returned false. Removal waits in finishedMethods because
    /// removing during the foreach would throw. Invoke and InvokeRepeating remove their name from
    /// finishedMethods, so a name re-armed later in the same pass is kept.
    /// </summary>
    void IPvpUpdateInterface.UpdateInvoke()
    {
        isUpdateing = true;

        foreach (var item in addingInvokeMethods)
        {
            mInvokeMethods.Add(item.Key, item.Value);
        }
        addingInvokeMethods.Clear();

        foreach (var item in mInvokeMethods)
        {
            if (!item.Value.Update(item.Key, PvpTime.deltaTime))
            {
                finishedMethods.Add(item.Key);
            }
        }

        for (int i=0;i<finishedMethods.Count;++i)
        {
            mInvokeMethods.Remove(finishedMethods[i]);
        }
        finishedMethods.Clear();
        isUpdateing = false;
    }

    /// <summary>
    /// Drops all of this behaviour's sync coroutine state whatever NeedSync is, and leaves
    /// Unity-run coroutines alone. It also prunes _AllIters entries whose owner is destroyed
    /// (Unity's null check), even those of other instances.
    /// </summary>
    public void ClearCoroutines()
    {
        _Coroutines.Clear();
        _SortedCoroutines.Clear();
        _Runnings.Clear();
        _Waitings.Clear();
        _NamedTasks.Clear();
        _IterValue.Clear();

        foreach (var item in _AllIters)
        {
            if (item.Value == null || item.Value == this)
            {
                toRemove.Add(item.Key);
            }
        }

        for (int i = 0; i < toRemove.Count; ++i)
        {
            _AllIters.Remove(toRemove[i]);
        }
        toRemove.Clear();
    }

    /// <summary>
    /// Counts _AllIters entries across all behaviours whose owner still exists, including pending,
    /// waiting and nested iterators.
    /// </summary>
    public static int CurrentTasksNumber
    {
        get 
        {
            int n = 0;
            foreach (var item in _AllIters)
            {
                if (item.Value) ++n;
            }
            return n;
        }
    }

    /// <summary>
    /// Counts only stacks in _Runnings; pending and waiting coroutines are left out.
    /// </summary>
    public int RunningTasksNumber
    {
        get { return _Runnings.Count; }
    }

    /// <summary>
    /// A Stack enumerates from the top, so the result is the depth from the top: 0 for the top, -1
    /// if the task is absent.
    /// </summary>
    int FindTask(Stack<IEnumerator> stack, IEnumerator task)
    {
        int n = 0;
        foreach (var item in stack)
        {
            if (item == task)
            {
                return n;
            }
            ++n;
        }
        return -1;
    }

    /// <summary>
    /// Pops the task and everything above it, which are the coroutines it was waiting on. With the
    /// stack [C, B, A] listed top to bottom and B removed, FindTask gives 1, two pops leave [A],
    /// and A continues with its own next MoveNext.
    /// </summary>
    void RemoveIterFromTaskStack(Stack<IEnumerator> stack, IEnumerator task)
    {
        int n = FindTask(stack, task);
        if (n == -1)
            return;
        n = n + 1;
        while (n-- > 0)
        {
            stack.Pop();
        }
    }

    /// <summary>
    /// Started on Unity only to obtain a distinct Coroutine handle, which serves as the pending key
    /// and can be yielded; it runs none of the task's code.
    /// </summary>
    IEnumerator _workaround() { yield return null; }

    /// <summary>
    /// As in Unity, the code up to the first yield runs inside this call. If it finishes there,
    /// null is returned and nothing is tracked, and an iterator already in _AllIters also gives
    /// null. The handle stays pending until the next UpdateCoroutine.
    /// </summary>
    public new Coroutine StartCoroutine(IEnumerator task)
    {
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogWarning("Cannot start coroutine on a disabled game object:" + MonoDebugStr);
            return null;
        }

        if (NeedSync)
        {
            RegisterUpdateCoroutine();

            if (_AllIters.ContainsKey(task))
                return null;

            if (!task.MoveNext())
                return null;

            var coroutine = new PvpCoroutine();
            coroutine.current = task.Current;
            coroutine.task = task;

            var id = base.StartCoroutine(_workaround());

            _SortedCoroutines.Add(id);
            _Coroutines.Add(id, coroutine);
            _AllIters.Add(task, this);

            // The stored name is the iterator type's name up to and including its last '>'; with
            // no '>', LastIndexOf gives -1 and the name is empty.
            string method = task.GetType().ToString();
            method = method.Substring(0, method.LastIndexOf('>') + 1);

            var namedtask = new NamedTask();
            namedtask.task = task;
            namedtask.method = method;
            _NamedTasks.Add(namedtask);
            return id;
        }
        else
        {
            return base.StartCoroutine(task);
        }
    }

    /// <summary>
    /// Finds the method by reflection and records methodName itself as the name that
    /// StopCoroutine(string) matches. Unknown methods, or ones not returning IEnumerator, log an
    /// error and return null.
    /// </summary>
    public new Coroutine StartCoroutine(string methodName, params object[] parameters)
    {
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogWarning("Cannot start coroutine on a disabled game object:" + MonoDebugStr);
            return null;
        }

        if (NeedSync)
        {
            RegisterUpdateCoroutine();

            var mi = GetType().GetMethod(methodName, PvpExtensions.kBindingFlags);
            if (mi != null && mi.ReturnType == typeof(IEnumerator))
            {
                var pms = mi.GetParameters();
                object o;
                // A method whose only parameter is object[] gets the whole parameters array as
                // that one argument; any other method gets the values spread across its
                // parameters.
                if (pms.Length == 1 && pms[0].ParameterType == typeof(object[]))
                {
                    o = mi.Invoke(this, new[] {parameters});
                }
                else
                {
                    o = mi.Invoke(this, parameters);
                }

                var task = o as IEnumerator;
                if (!task.MoveNext())
                    return null;

                var coroutine = new PvpCoroutine();
                coroutine.current = task.Current;
                coroutine.task = task;

                var id = base.StartCoroutine(_workaround());

                _SortedCoroutines.Add(id);
                _Coroutines.Add(id, coroutine);
                _AllIters.Add(task, this);

                var namedtask = new NamedTask();
                namedtask.task = task;
                namedtask.method = methodName;
                _NamedTasks.Add(namedtask);
                return id;
            }
            else
            {
                Debug.LogError("Method:" + methodName + " does not exist or it does not return IEnumerator");
            }
        }
        else
        {
            return base.StartCoroutine(methodName, parameters);
        }
        return null;
    }

    void RemoveTaskName(IEnumerator task)
    {
        for (int i=_NamedTasks.Count -1; i>=0; --i)
        {
            var namedtask = _NamedTasks[i];
            if (namedtask.task == task)
            {
                _NamedTasks.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Removes the iterator from pending, from every running or waiting stack (with whatever is
    /// stacked above it), from the stored values and from the global registry. A parent below it
    /// stays and continues past its wait.
    /// </summary>
    public new void StopCoroutine(IEnumerator task)
    {
        if (NeedSync)
        {
            RemoveTaskName(task);

            // Walks backwards so RemoveAt doesn't skip entries.
            for (int i=_SortedCoroutines.Count -1; i>=0; --i)
            {
                var coroutineId = _SortedCoroutines[i];
                var coroutine = _Coroutines[coroutineId];

                if (coroutine.task == task)
                {
                    _Coroutines.Remove(coroutineId);
                    _SortedCoroutines.RemoveAt(i);
                }
            }

            for (int i = 0; i < _Runnings.Count; ++i)
            {
                var running = _Runnings[i];
                RemoveIterFromTaskStack(running.stack, task);
            }

            for (int i = 0; i < _Waitings.Count; ++i)
            {
                var waiting = _Waitings[i];
                RemoveIterFromTaskStack(waiting.taskStack.stack, task);
            }

            if (_IterValue.ContainsKey(task))
            {
                _IterValue.Remove(task);
            }
            _AllIters.Remove(task);
        }
        else
        {
            base.StopCoroutine(task);
        }
    }

    /// <summary>
    /// Stops every coroutine recorded under that name, each in the same way as the IEnumerator
    /// overload.
    /// </summary>
    public new void StopCoroutine(string methodName)
    {
        if (NeedSync)
        {
            for (int i=_NamedTasks.Count - 1; i>=0; --i)
            {
                var namedtask = _NamedTasks[i];
                if (namedtask.method == methodName)
                {
                    _NamedTasks.RemoveAt(i);

                    var task = namedtask.task;

                    for (int j = _SortedCoroutines.Count - 1; j >= 0; --j)
                    {
                        var coroutineId = _SortedCoroutines[j];
                        var coroutine = _Coroutines[coroutineId];
                        if (coroutine.task == task)
                        {
                            _Coroutines.Remove(coroutineId);
                            _SortedCoroutines.RemoveAt(j);
                        }
                    }

                    for (int j = 0; j < _Runnings.Count; ++j)
                    {
                        var running = _Runnings[j];
                        RemoveIterFromTaskStack(running.stack, task);
                    }

                    for (int j = 0; j < _Waitings.Count; ++j)
                    {
                        var waiting = _Waitings[j];
                        RemoveIterFromTaskStack(waiting.taskStack.stack, task);
                    }

                    if (_IterValue.ContainsKey(task))
                    {
                        _IterValue.Remove(task);
                    }
                    _AllIters.Remove(task);
                }
            }
        }
        else
        {
            base.StopCoroutine(methodName);
        }
    }

    /// <summary>
    /// In sync mode this clears the same state as ClearCoroutines; otherwise it stops Unity's own
    /// coroutines.
    /// </summary>
    public new void StopAllCoroutines()
    {
        if (NeedSync)
        {
            _NamedTasks.Clear();
            _Coroutines.Clear();
            _SortedCoroutines.Clear();
            _Runnings.Clear();
            _Waitings.Clear();
            _IterValue.Clear();

            var toRemove = new List<IEnumerator>();

            foreach (var item in _AllIters)
            {
                if (item.Value == this || item.Value == null)
                {
                    toRemove.Add(item.Key);
                }
            }

            for (int i = 0; i < toRemove.Count; ++i)
            {
                _AllIters.Remove(toRemove[i]);
            }
            toRemove.Clear();
        }
        else
        {
            base.StopAllCoroutines();
        }
    }

    /// <summary>
    /// PvpEngine is asked on every call here, while RegisterUpdateInvoke remembers its registration
    /// in a local flag.
    /// </summary>
    private void RegisterUpdateCoroutine()
    {
        if (!PvpEngine.IsCoroutineUpdateRegistered(this))
        {
            PvpEngine.RegisterUpdateCoroutine(this);
        }
    }

    private string GetNameOfTask(IEnumerator task)
    {
        for (var i=0; i<_NamedTasks.Count; ++i)
        {
            var namedtask = _NamedTasks[i];
            if (namedtask.task == task)
            {
                return namedtask.method;
            }
        }
        return "Unknown";
    }

    /// <summary>
    /// When B runs yield return StartCoroutine(A()), A is started inside B's first MoveNext, so A
    /// precedes B in the list and B's stored value is A's handle. A is then held back and only B
    /// starts; B's first step pushes A onto B's stack. The check compares handle objects by
    /// reference.
    /// </summary>
    private bool IsPaiallelCoroutine(int coroutineIdx)
    {
        var coroutineId = _SortedCoroutines[coroutineIdx];

        for (int i = coroutineIdx + 1; i < _SortedCoroutines.Count; ++i)
        {
            var coroutineId2 = _SortedCoroutines[i];
            var coroutine = _Coroutines[coroutineId2];
            if (coroutineId == coroutine.current)
            {
                // if bigger coroutine yield for this coroutine, we don't start it
                return false;
            }
        }

        // if the coroutine is not yielded for bigger coroutine, we start it
        return true;
    }

    /// <summary>
    /// Only marks entries inactive, so IsInvoking reports false at once; UpdateInvoke removes them
    /// on its next run.
    /// </summary>
    public new void CancelInvoke()
    {
        if (NeedSync)
        {
            foreach (var im in mInvokeMethods.Values)
            {
                im.CancelInvoke();
            }

            foreach (var im2 in addingInvokeMethods.Values)
            {
                im2.CancelInvoke();
            }

        }
        else
        {
            base.CancelInvoke();
        }
    }

    public new void CancelInvoke(string method)
    {
        if (NeedSync)
        {
            if (mInvokeMethods.ContainsKey(method))
            {
                mInvokeMethods[method].CancelInvoke();
            }

            if (addingInvokeMethods.ContainsKey(method))
            {
                addingInvokeMethods[method].CancelInvoke();
            }

        }
        else
        {
            base.CancelInvoke(method);
        }
    }

    /// <summary>
    /// Keeps one entry per method name, so calling again on a pending name restarts its delay
    /// rather than adding a second call. A name first scheduled during UpdateInvoke starts ticking
    /// in the next UpdateInvoke.
    /// </summary>
    public new void Invoke(string method, float time)
    {
        if (NeedSync)
        {
            RegisterUpdateInvoke();
            finishedMethods.Remove(method);

            if (!addingInvokeMethods.ContainsKey(method) && !mInvokeMethods.ContainsKey(method))
            {
                if (isUpdateing)
                {
                    addingInvokeMethods.Add(method, new InvokeInfo(this));
                }
                else
                {
                    mInvokeMethods.Add(method, new InvokeInfo(this));
                }
            }

            if (mInvokeMethods.ContainsKey(method))
            {
                mInvokeMethods[method].Invoke(time);
            }
            else
            {
                addingInvokeMethods[method].Invoke(time);
            }

        }
        else
        {
            base.Invoke(method, time);
        }
    }

    /// <summary>
    /// Same bookkeeping as Invoke; a repeatRate of 0 makes a one-shot call.
    /// </summary>
    public new void InvokeRepeating(string method, float time, float repeatRate)
    {
        if (NeedSync)
        {

            RegisterUpdateInvoke();
            finishedMethods.Remove(method);

            if (!addingInvokeMethods.ContainsKey(method) && !mInvokeMethods.ContainsKey(method))
            {
                if (isUpdateing)
                {
                    addingInvokeMethods.Add(method, new InvokeInfo(this));
                }
                else
                {
                    mInvokeMethods.Add(method, new InvokeInfo(this));
                }
            }
            if (mInvokeMethods.ContainsKey(method))
            {
                mInvokeMethods[method].InvokeRepeating(time, repeatRate);
            }
            else
            {
                addingInvokeMethods[method].InvokeRepeating(time, repeatRate);
            }

        }
        else
        {
            base.InvokeRepeating(method, time, repeatRate);
        }
    }

    // Is any invoke pending on this MonoBehaviour?
    public new bool IsInvoking(string method)
    {
        if (NeedSync)
        {
            if ((mInvokeMethods.ContainsKey(method) && mInvokeMethods[method].IsInvoking())
                || (addingInvokeMethods.ContainsKey(method) && addingInvokeMethods[method].IsInvoking()))
            {
                return true;
            }
            return false;

        }
        else
        {
            return base.IsInvoking(method);
        }
    }

    /// <summary>
    /// Registers at most once per instance; nothing shown resets the flag.
    /// </summary>
    private void RegisterUpdateInvoke()
    {
        if (!_registeredUpdateInvoke)
        {
            PvpEngine.RegisterUpdateInvoke(this);
            _registeredUpdateInvoke = true;
        }
    }
}
