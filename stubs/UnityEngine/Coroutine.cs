// Stand-in for Unity's coroutines and yield instructions: a stack of IEnumerators resumed by PlayerLoop once what it yields is ready.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>A running coroutine: the routine, the nested routines it yielded, and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        Func<bool> m_Ready;
        int m_ResumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
        }

        internal bool IsReady()
        {
            return !m_Done && Time.frameCount >= m_ResumeFrame && (m_Ready == null || m_Ready());
        }

        /// <summary>Runs the routine up to its next yield that has to wait.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    m_Done = true;
                    Debug.LogException(e);
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                Wait(current);
                return;
            }
        }

        void Wait(object instruction)
        {
            m_Ready = null;
            m_ResumeFrame = Time.frameCount + 1;
            if (instruction is WaitForSeconds)
            {
                float until = Time.time + ((WaitForSeconds)instruction).m_Seconds;
                m_Ready = () => Time.time >= until;
            }
            else if (instruction is Coroutine)
            {
                Coroutine other = (Coroutine)instruction;
                m_ResumeFrame = Time.frameCount;
                m_Ready = () => other.m_Done;
            }
            else if (instruction is AsyncOperation)
            {
                AsyncOperation op = (AsyncOperation)instruction;
                m_Ready = () => op.isDone;
            }
            else if (instruction is WWW)
            {
                WWW www = (WWW)instruction;
                m_Ready = () => www.isDone;
            }
        }
    }

    /// <summary>A level load or other background work; done once the work has finished.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>0 until the work is ready, 0.9 while a level waits for allowSceneActivation, 1 when done.</summary>
        public float progress
        {
            get { return m_IsDone ? 1f : m_Progress; }
        }

        /// <summary>While false, a loaded level waits at progress 0.9 instead of replacing the scene.</summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
