/*
 * Defines the handler signature, which takes a sender and collection change event arguments.
 */
namespace Newtonsoft.Json.ObservableSupport
{
	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
