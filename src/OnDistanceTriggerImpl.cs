/*
 * Fires when the distance between the from and to transforms meets the chosen Equality against
 * targetDistance. GoesAbove and GoesBelow fire only on the frame the distance crosses the target,
 * judged against the previous frame's distance. IsAbove and IsBelow fire on every update while the
 * condition holds. previousDistance stores the last sample, with -1 meaning none yet.
 */
using UnityEngine;

public abstract class OnDistanceTriggerImpl : FireTriggerBase
{
    public Transform from;
    public Transform to;
    public float targetDistance;

    public enum Equality
    {
        GoesAbove,
        GoesBelow,
        IsAbove,
        IsBelow
    }

    public Equality equality;

    /// <summary>
    /// A real distance is never negative, and activation resets this, so a crossing needs two
    /// samples after each activation.
    /// </summary>
    float previousDistance = -1;

    protected OnDistanceTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface
    
    protected override void ActivateBehavior()
    {
        // Clear for new test
        previousDistance = -1;
    }

    public override void UpdateBehavior()
    {
        float distance = Vector3.Distance(from.position, to.position);

        if (previousDistance != -1 || equality == Equality.IsAbove || equality == Equality.IsBelow)
        {
            switch (equality)
            {
                case Equality.GoesAbove:
                    // Example: target 5, previous 4 and now 6 fires; next frame previous is 6, so
                    // nothing fires until the distance first drops to 5 or below. Exactly equal to
                    // the target is not above.
                    if (distance > targetDistance && previousDistance <= targetDistance)
                    {
                        // The distance is above, and it previously wasn't
                        DistanceReached();
                    }
                    break;

                case Equality.GoesBelow:
                    if (distance < targetDistance && previousDistance >= targetDistance)
                    {
                        // The distance is below, and it previously wasn't
                        DistanceReached();
                    }
                    break;

                case Equality.IsAbove:
                    if (distance > targetDistance)
                    {
                        DistanceReached();
                    }
                    break;

                case Equality.IsBelow:
                    if (distance < targetDistance)
                    {
                        DistanceReached();
                    }
                    break;

            }
        }

        // Store distance for next frame
        previousDistance = distance;
    }

    private void DistanceReached()
    {
        Fire();
    }
    
}
