/*
 * Plain data types for resource files and their index: a resource kind, a file record, a server
 * index state and a local index record.
 */
using UnityEngine;


namespace valriren
{
    public enum ResType
    {
        NONE = 0,
        TEXTASSET = 1,
        BUNDLEASSET = 2,
    }

    /// <summary>
    /// A struct, so assigning it copies all three fields; a default ResInfo has null strings and
    /// type NONE, because NONE is 0.
    /// </summary>
    public struct ResInfo
    {
        public string filename;
        public string extension;
        public ResType type;
    }

    public enum ServerIndexState
    {
        NONE,
        WAITING,
        DOWNLOADING,
        COMPLETED,
    }

    /// <summary>
    /// A default LocalIndexInfo has null strings and needCompress set to false.
    /// </summary>
    public struct LocalIndexInfo
    {
        public string filename;
        public string hash;
        public bool needCompress;
        public string compressHash;
    }
} // namespace valriren
