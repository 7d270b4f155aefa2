/*
 * Lists the five kinds of change that a collection change notification can report.
 */
namespace Newtonsoft.Json.ObservableSupport
{
	public enum NotifyCollectionChangedAction
	{
		Add,
		Remove,
		Replace,
		Move,
		Reset
	}
}
