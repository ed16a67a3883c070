using System;

namespace ZenneRex.DataManager
{
	public class ZenneRexDataException : ApplicationException 
	{
		public ZenneRexDataException()
			: base() { }
		public ZenneRexDataException(string msg)
			: base(msg) { }
		public ZenneRexDataException(string msg, Exception e)
			: base (msg, e) { }
	}
	
	/// <summary>
	/// Not derived from ZenneRexDataException, so a catch for that type does not catch this one.
	/// </summary>
	public class ZenneRexDataNotFoundException : ApplicationException 
	{
		public ZenneRexDataNotFoundException()
			: base() { }
		public ZenneRexDataNotFoundException(string msg)
			: base(msg) { }
		public ZenneRexDataNotFoundException(string msg, Exception e)
			: base (msg, e) { }
	}
}
