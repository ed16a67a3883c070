// Stand-in for the Unity thread helper's UnityThreading.Dispatcher and Task: a queue filled from any thread and run on the main thread.
using System;
using System.Collections.Generic;

namespace UnityThreading
{
    /// <summary>
    /// Work queued from any thread; <see cref="ProcessTasks"/> runs what was queued before it began.
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Task> m_Tasks = new Queue<Task>();

        public Task Dispatch(Action action)
        {
            Task task = new Task(action);
            lock (m_Tasks)
            {
                m_Tasks.Enqueue(task);
            }
            return task;
        }

        /// <summary>
        /// Runs the tasks queued so far; tasks that they dispatch wait for the next call.
        /// </summary>
        internal void ProcessTasks()
        {
            Task[] tasks;
            lock (m_Tasks)
            {
                tasks = m_Tasks.ToArray();
                m_Tasks.Clear();
            }
            for (int i = 0; i < tasks.Length; i++)
            {
                tasks[i].Run();
            }
        }
    }

    /// <summary>
    /// One piece of dispatched work; an exception that it throws is logged, and <see cref="TaskEnded"/>
    /// fires after it has run.
    /// </summary>
    public class Task
    {
        private readonly Action m_Action;

        public Task(Action action)
        {
            m_Action = action;
        }

        public event TaskEndedEventHandler TaskEnded;

        public bool HasEnded { get; private set; }

        internal void Run()
        {
            try
            {
                m_Action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            HasEnded = true;
            if (TaskEnded != null)
            {
                TaskEnded(this);
            }
        }
    }
}
