/*
 * Holds a two-value direction, In or Out, which transition preparation and the builders take as an
 * argument.
 */
namespace Targets.Chapters.Transitions
{
    public enum Direction
    {
        In,
        Out
    }
}
