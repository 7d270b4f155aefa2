/*
 * Holds a pair of transition types, one for the start and one for the end.
 */
namespace Targets.Chapters.Data
{
	public struct TransitionData
	{
		public TransitionType start { get; private set; }
		public TransitionType end { get; private set; }
	}
}
