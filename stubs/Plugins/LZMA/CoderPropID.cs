// Stand-in for the 7-Zip LZMA SDK's CoderPropID and ICodeProgress: the property names that the callers hand to the encoder.
namespace SevenZip
{
    /// <summary>
    /// Names the coder properties passed to <see cref="Compression.LZMA.Encoder.SetCoderProperties"/>.
    /// </summary>
    public enum CoderPropID
    {
        DictionarySize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        Algorithm,
        NumFastBytes,
        MatchFinder,
        EndMarker
    }

    /// <summary>
    /// Told the input and output sizes when a coder finishes.
    /// </summary>
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}
