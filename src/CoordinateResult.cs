/*
 * Location lookup state polled by AnalyticsReporter. A new instance is disabled, not failed, not
 * acquired and at Vector2.zero.
 */
using UnityEngine;

public class CoordinateResult {
    public bool enabled;
    public bool failed;
    public bool acquired;
    public Vector2 coordinates;

    public CoordinateResult() {
        enabled = false;
        failed = false;
        acquired = false;
        coordinates = Vector2.zero;
    }
}
