// Stand-in for the LZMA SDK: the coder property ids of SevenZip's coder interfaces.
namespace SevenZip
{
	public enum CoderPropID
	{
		DefaultProp = 0,
		DictionarySize,
		UsedMemorySize,
		Order,
		BlockSize,
		PosStateBits,
		LitContextBits,
		LitPosBits,
		NumFastBytes,
		MatchFinder,
		MatchFinderCycles,
		NumPasses,
		Algorithm,
		NumThreads,
		EndMarker
	}
}
