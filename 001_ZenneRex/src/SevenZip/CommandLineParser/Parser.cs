/*
 * Holds command-line parsing descriptors: a switch identifier with its post-string mode, and an
 * allowed character set.
 */
namespace SevenZip.CommandLineParser
{
	public class CommandForm
	{
		public string IDString = "";
		public bool PostStringMode = false;
		public CommandForm(string idString, bool postStringMode)
		{
			IDString = idString;
			PostStringMode = postStringMode;
		}
	}


	class CommandSubCharsSet
	{
		public string Chars = "";
		public bool EmptyAllowed = false;
	}
}
