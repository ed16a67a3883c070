// Stand-in for NGUI's BetterList: a list whose buffer and size are open to the caller.
using System.Collections.Generic;

public class BetterList<T>
{
    public T[] buffer;
    public int size = 0;

    public int Count
    {
        get { return size; }
    }

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i)
        {
            yield return buffer[i];
        }
    }

    void AllocateMore()
    {
        T[] newList = (buffer != null) ? new T[System.Math.Max(buffer.Length << 1, 32)] : new T[32];
        if (buffer != null && size > 0)
        {
            buffer.CopyTo(newList, 0);
        }
        buffer = newList;
    }

    public void Clear()
    {
        size = 0;
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            AllocateMore();
        }
        buffer[size++] = item;
    }

    public bool Contains(T item)
    {
        if (buffer == null)
        {
            return false;
        }
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < size; ++i)
        {
            if (comparer.Equals(buffer[i], item))
            {
                return true;
            }
        }
        return false;
    }

    public bool Remove(T item)
    {
        if (buffer == null)
        {
            return false;
        }
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < size; ++i)
        {
            if (comparer.Equals(buffer[i], item))
            {
                --size;
                buffer[i] = default(T);
                for (int b = i; b < size; ++b)
                {
                    buffer[b] = buffer[b + 1];
                }
                buffer[size] = default(T);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a new copy of the first size items and leaves buffer as it is, whereas NGUI's
    /// ToArray trims buffer to size and returns that array itself.
    /// </summary>
    public T[] ToArray()
    {
        T[] result = new T[size];
        if (size > 0)
        {
            System.Array.Copy(buffer, result, size);
        }
        return result;
    }
}
