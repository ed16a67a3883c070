/*
 * Holds the result and metadata types handed to data store callbacks; their setters are internal
 * to the assembly.
 */
using System;
namespace ZenneRex.Cloud
{
	public class CloudDataStoreResult<T>
	{
		public T Response { get; internal set; }
		public Exception Exception { get; internal set; }
	}

	public class CloudDataInfo
	{
		public long Size { get; internal set; }
		public DateTime LastModified { get; internal set; }
	}
}
