/*
 * Writes object arrays with TNet's serializer as a count followed by each element, and reads them
 * back. Reads go into shared buffers, one cached per length, so they allocate only when a length
 * is first seen or its cached array is replaced.
 */
using System.Collections.Generic;
using System.IO; // TNet

public static class BinaryExtensions
{
    /// <summary>
    /// Buffers are keyed by the length cast to byte, so lengths 2 and 258 share a key, and the
    /// Length check replaces the cached array when they collide. A returned array is reused by the
    /// next call needing that length, so a caller must copy it before that call.
    /// </summary>
    static Dictionary<byte, object[]> mTemp = new Dictionary<byte, object[]>();

    static object[] GetTempBuffer(int count)
    {
        object[] o;
        if (!mTemp.TryGetValue((byte)count, out o) || o.Length != count)
        {
            o = new object[count];
            mTemp[(byte)count] = o;
        }
        return o;
    }

    /// <summary>
    /// Rejects negative counts. On a seekable stream it also rejects counts larger than the bytes
    /// left: a count of 10 with 4 bytes remaining throws.
    /// </summary>
    static int ReadLength(BinaryReader reader)
    {
        int len = TNet.Serialization.ReadInt(reader);
        if (len < 0)
        {
            throw new InvalidDataException("Invalid array length: " + len);
        }
        var stream = reader.BaseStream;
        if (stream != null && stream.CanSeek && len > stream.Length - stream.Position)
        {
            throw new EndOfStreamException("Array length exceeds remaining data: " + len);
        }
        return len;
    }

    public static void WriteArray(this BinaryWriter bw, params object[] objs)
    {
        TNet.Serialization.WriteInt(bw, objs.Length);
        if (objs.Length == 0)
        {
            return;
        }
        for (int i = 0, imax = objs.Length; i<imax; ++i)
        {
            TNet.Serialization.WriteObject(bw, objs[i]);
        }
    }

    /// <summary>
    /// A count of 0 reads back as null rather than as an empty array.
    /// </summary>
    public static object[] ReadArray(this BinaryReader reader) 
    {
        int len = ReadLength(reader);
        if (len == 0)
        {
            return null;
        }

        var result = GetTempBuffer(len);
        for (int i = 0; i < len; ++i)
        {
            result[i] = TNet.Serialization.ReadObject(reader);
        }
        return result;
    }

    /// <summary>
    /// The given object goes in slot 0 ahead of the read elements, so a count of 0 still gives a
    /// one-element array.
    /// </summary>
    public static object[] ReadArray(this BinaryReader reader, object obj)
    {
        int len = ReadLength(reader) + 1;
        var result = GetTempBuffer(len);
        result[0] = obj;

        for (int i = 1; i < len; ++i)
        {
            result[i] = TNet.Serialization.ReadObject(reader);
        }
        return result;
    }

    /// <summary>
    /// The result is the shared buffer for objs.Length + 1, so it has the same reuse rule as
    /// ReadArray.
    /// </summary>
    public static object[] CombineArrays(object obj, params object[] objs)
    {
        int len = objs.Length;
        var result = GetTempBuffer(len + 1);
        result[0] = obj;
        for (int i = 0; i < len; ++i)
        {
            result[i + 1] = objs[i];
        }
        return result;
    }
}
