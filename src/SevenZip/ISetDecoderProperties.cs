/*
 * Declares applying decoder settings that are supplied as a raw byte array.
 */
namespace SevenZip
{
	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}
}
