/*
 * Declares writing the coder properties out to a given Stream.
 */
using System.IO;

namespace SevenZip
{
	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(Stream outStream);
	}
}
