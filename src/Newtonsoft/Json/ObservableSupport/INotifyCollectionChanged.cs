/*
 * Declares one CollectionChanged event that uses the matching collection change handler delegate.
 */
namespace Newtonsoft.Json.ObservableSupport
{
	public interface INotifyCollectionChanged
	{
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
}
