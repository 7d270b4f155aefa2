using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

/// <summary>
/// Unpacks an LZMA-compressed asset bundle in managed code, on the calling thread (the download
/// manager's worker). The file is in the LZMA SDK's simple format: 5 property bytes, the unpacked
/// size as 8 little-endian bytes (all ones when unknown, then the data ends with an end marker),
/// then the compressed data.
/// Returns 0 when outPath holds the whole unpacked file, a negative code otherwise; on failure no
/// file is left at outPath, as the caller judges success by the file being there. The error string
/// cannot be handed back, so failures are logged.
/// </summary>
public class AssetBundleDecompressor_CSharp : IDecompressor
{
	public const int SUCCESS = 0;
	public const int ERROR_INPUT = -1;
	public const int ERROR_HEADER = -2;
	public const int ERROR_DATA = -3;

	private const int PROPERTIES_SIZE = 5;
	private const int HEADER_SIZE = PROPERTIES_SIZE + 8;
	// lc <= 8, lp <= 4, pb <= 4 packed as (pb * 5 + lp) * 9 + lc.
	private const int MAX_PROPERTIES_BYTE = 9 * 5 * 5 - 1;

	public int Decompress(string inPath, string outPath, string error)
	{
		if (string.IsNullOrEmpty(inPath) || string.IsNullOrEmpty(outPath) || !File.Exists(inPath))
		{
			Utilities.Log.Error("AssetBundleDecompressor_CSharp::Decompress -- No file to decompress at '" + inPath + "' (out: '" + outPath + "').");
			return ERROR_INPUT;
		}

		string tempPath = outPath + ".part";
		try
		{
			string directory = Path.GetDirectoryName(outPath);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}

			using (FileStream input = File.OpenRead(inPath))
			{
				byte[] properties = new byte[PROPERTIES_SIZE];
				byte[] sizeBytes = new byte[8];
				if (input.Length < HEADER_SIZE || !ReadFully(input, properties) || !ReadFully(input, sizeBytes) || properties[0] > MAX_PROPERTIES_BYTE)
				{
					Utilities.Log.Error("AssetBundleDecompressor_CSharp::Decompress -- '" + inPath + "' has no LZMA header.");
					return ERROR_HEADER;
				}
				long outSize = BitConverter.ToInt64(sizeBytes, 0);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(sizeBytes);
					outSize = BitConverter.ToInt64(sizeBytes, 0);
				}
				// Any negative size is the "unknown" marker.
				if (outSize < 0)
				{
					outSize = -1;
				}

				using (LzmaStream lzma = new LzmaStream(properties, input, input.Length - HEADER_SIZE, outSize))
				using (FileStream output = File.Create(tempPath))
				{
					lzma.CopyTo(output);
					if (outSize >= 0 && output.Length != outSize)
					{
						throw new InvalidDataException("Unpacked " + output.Length + " of " + outSize + " bytes.");
					}
				}
			}

			File.Move(tempPath, outPath, true);
			return SUCCESS;
		}
		catch (Exception e)
		{
			Utilities.Log.Error("AssetBundleDecompressor_CSharp::Decompress -- Failed to decompress '" + inPath + "': " + e.Message, e.StackTrace);
			try
			{
				if (File.Exists(tempPath))
				{
					File.Delete(tempPath);
				}
			}
			catch (IOException)
			{
			}
			return ERROR_DATA;
		}
	}

	private static bool ReadFully(Stream stream, byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int count = stream.Read(buffer, read, buffer.Length - read);
			if (count <= 0)
			{
				return false;
			}
			read += count;
		}
		return true;
	}
}
