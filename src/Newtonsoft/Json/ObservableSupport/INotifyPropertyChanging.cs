/*
 * Declares one PropertyChanging event that uses the matching property changing handler delegate.
 */
namespace Newtonsoft.Json.ObservableSupport
{
	public interface INotifyPropertyChanging
	{
		event PropertyChangingEventHandler PropertyChanging;
	}
}
