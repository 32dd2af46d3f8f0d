// Stand-in for the LZMA SDK's CoderPropID (the SDK is not available here): the coder settings that SevenZipHelper passes.
namespace SevenZip
{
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
}
