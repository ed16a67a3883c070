/*
 * Keeps a stack of released objects of type T. claim pops the most recently released one, or makes
 * a fresh one when the stack is empty, and release pushes back any non-null object.
 */
using System.Collections.Generic;

namespace MemoryUtil
{
    //List Pool
    public class ListPool<T> where T : new()
    {
        private List<T> m_listPool = new List<T>();
        public ListPool(int count)
        {
            m_listPool.Capacity = count;
        }

        public void release(T obj)
        {
            if (obj == null)
            {
                return;
            }
            m_listPool.Add(obj);
        }

        public T claim()
        {
            if (m_listPool.Count == 0)
            {
                // For reference types default(T) is null, so a new instance is built; for value
                // types the default value is returned.
                return default(T) == null ? new T() : default(T);
            }
            T t = m_listPool[m_listPool.Count - 1];
            m_listPool.RemoveAt(m_listPool.Count - 1);
            return t;
        }

        public void print(string preStr)
        {
            string printStr = preStr;
            for (int i = 0; i < m_listPool.Count; i++)
            {
                printStr += m_listPool[i].ToString() + " ";
            }
            UniLog.LogWarning(typeof(T) + " ListPool: " + printStr);
        }
    }
}
