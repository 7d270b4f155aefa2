/*
 * Declares setting coder properties from an array of CoderPropID values and an array of objects.
 */
namespace SevenZip
{
	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	}
}
