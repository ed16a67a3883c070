// Stand-in for TNet's TNet.List<T>: a growable list with Add, Remove, Count, the indexer and ToArray.
using System;

namespace TNet
{
    /// <summary>
    /// A list over one array that grows by doubling.
    /// </summary>
    public class List<T>
    {
        private T[] m_Buffer = new T[4];
        private int m_Size;

        public int Count
        {
            get { return m_Size; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Size)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return m_Buffer[index];
            }
            set
            {
                if (index < 0 || index >= m_Size)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                m_Buffer[index] = value;
            }
        }

        public void Add(T item)
        {
            if (m_Size == m_Buffer.Length)
            {
                Array.Resize(ref m_Buffer, m_Buffer.Length * 2);
            }
            m_Buffer[m_Size++] = item;
        }

        public bool Remove(T item)
        {
            int index = Array.IndexOf(m_Buffer, item, 0, m_Size);
            if (index < 0)
            {
                return false;
            }
            m_Size--;
            Array.Copy(m_Buffer, index + 1, m_Buffer, index, m_Size - index);
            m_Buffer[m_Size] = default(T);
            return true;
        }

        public void Clear()
        {
            Array.Clear(m_Buffer, 0, m_Size);
            m_Size = 0;
        }

        public T[] ToArray()
        {
            T[] result = new T[m_Size];
            Array.Copy(m_Buffer, result, m_Size);
            return result;
        }
    }
}
