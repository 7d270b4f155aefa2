/*
 * Defines the handler signature, which takes a sender and property changing event arguments.
 */
namespace Newtonsoft.Json.ObservableSupport
{
	public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
