/*
 * Recycles arrays grouped by exact length: slot i of m_arrayPool holds released arrays of length i
 * + 1. release files an array under its length, and claim returns the most recently released array
 * of that length, or a new one if there is none. The slot table grows first whenever a longer
 * length appears. Claimed arrays keep whatever contents they had when released.
 */
using System.Collections.Generic;

namespace MemoryUtil
{
    public class ArrayOrderListPool<T>
    {
        private List<T[]>[] m_arrayPool = new List<T[]>[0];

        public ArrayOrderListPool(int poolIndexCount)
        {
            resetPoolIndex(poolIndexCount);
        }

        private void resetPoolIndex(int poolIndexCount)
        {
            // The table only grows, and the existing lists are carried over, so arrays already
            // pooled stay available.
            if (m_arrayPool.Length < poolIndexCount)
            {
                List<T[]>[] oldArrayPool = m_arrayPool;
                m_arrayPool = new List<T[]>[poolIndexCount];
                for (int i = 0; i < poolIndexCount; i++)
                {
                    if (i < oldArrayPool.Length)
                    {
                        m_arrayPool[i] = oldArrayPool[i];
                    }
                    else
                    {
                        m_arrayPool[i] = new List<T[]>();
                    }
                }
            }
        }

        public void release(T[] array)
        {
            if (array == null)
            {
                return;
            }

            int len = array.Length;
            if (len == 0)
            {
                return;
            }

            resetPoolIndex(len);

            // For example, a length-5 array goes into slot 4, and claim(5) looks in that same
            // slot.
            int index = len - 1;
            List<T[]> pool = m_arrayPool[index];
            pool.Add(array);
        }

        public T[] claim(int length)
        {
            if (0 >= length)
            {
                return null;
            }

            int index = length - 1;

            resetPoolIndex(length);

            List<T[]> pool = m_arrayPool[index];
            if (pool.Count == 0)
            {
                return new T[length];
            }

            // Taking from the end means the removal does not shift the list.
            T[] array = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            return array;
        }

        public void print(string preStr)
        {
            string printStr = preStr;
            for (int i = 0; i < m_arrayPool.Length; i++)
            {
                printStr += " len:" + (i + 1) + " count " + m_arrayPool[i].Count;
            }
            UniLog.LogWarning(typeof(T) + " " + printStr);
        }
    }
}
