/*
 * Wraps an array with a separate logical Length, so the backing array can be larger than Length.
 * resetLength never shrinks the backing array. Growing it allocates a new array twice the
 * requested size and drops the old contents. fromArray adopts the caller's array as the backing
 * array.
 */
namespace MemoryUtil
{
	public class VariableArray<T>
	{
		private int m_length;
		private T[] m_array = new T[0];

		public VariableArray(int length)
		{
			resetLength(length);
		}

		public VariableArray(T[] array)
		{
			fromArray(array);
		}

		public int Length
		{
			get
			{
				return m_length;
			}
		}

		public T[] array
		{
			get
			{
				return m_array;
			}
		}

		public void fromArray(T[] array)
		{
			m_length = array.Length;
			m_array = array;
		}

		public void resetLength(int length)
		{
			m_length = length;
			// For example, resetLength(5) on an empty array allocates 10 slots. A later
			// resetLength(8) keeps those 10 slots and their contents.
			if (m_array.Length < m_length)
				m_array = new T[m_length * 2];
		}

		public T this[int i]
		{
			set
			{
				m_array[i] = value;
			}
			get
			{
				return m_array[i];
			}
		}

		public static implicit operator VariableArray<T>(T[] array)
		{
			return new VariableArray<T>(array);
		}

		public static implicit operator T[](VariableArray<T> vArray)
		{
			return vArray.array;
		}
	}
}
