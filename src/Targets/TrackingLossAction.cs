/*
 * Offers two choices for what happens when tracking is lost: disable or persist.
 */
namespace Targets
{
    public enum TrackingLossAction
    {
        Disable,
        Persist
    }
}
