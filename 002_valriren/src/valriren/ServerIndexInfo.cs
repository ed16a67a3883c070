/*
 * One resource entry: name, hashes, size and flags from the server index, plus local download
 * state.
 */
namespace valriren
{
	public class ServerIndexInfo
	{
	    public string filename;
		public string hash;
		public string compressHash;
		public long size;
		public int tempSize;
		public bool compress;
		public bool hashcheck;
	    
		public ServerIndexState state;
		public string savepath;
		public int retry;
	}
}
