/*
 * Lists four tracking states, starting with Unloaded as the zero default and ending with
 * ExtendedTracking.
 */
namespace Targets
{
    public enum TrackingStatus
    {
        Unloaded,
        Untracked,
        Tracking,
        ExtendedTracking
    }
}
