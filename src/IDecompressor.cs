// Unpacks a compressed asset bundle file into outPath.
public interface IDecompressor
{
	int Decompress(string inPath, string outPath, string error);
}
