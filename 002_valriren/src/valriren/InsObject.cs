/*
 * Holds a count and an index, both starting at zero.
 */
namespace valriren
{
	public class InsObject
	{
		public int count;
		public int index;
		
		public InsObject()
		{
			count = 0;
			index = 0;
		}
	}
}
