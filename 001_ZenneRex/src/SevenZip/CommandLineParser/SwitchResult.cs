/*
 * Holds the result for one switch: whether it was found, a minus flag, collected post strings and
 * an index.
 */
namespace SevenZip.CommandLineParser
{
	public class SwitchResult
	{
		public bool ThereIs;
		public bool WithMinus;
		public System.Collections.ArrayList PostStrings = new System.Collections.ArrayList();
		public int PostCharIndex;

		public SwitchResult()
		{
			ThereIs = false;
		}
	}
}
