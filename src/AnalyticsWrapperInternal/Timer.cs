/*
 * Records Time.realtimeSinceStartup at construction; Duration returns the real seconds elapsed
 * since then, unaffected by time scale.
 */
using UnityEngine;

namespace AnalyticsWrapperInternal {
    public class Timer {
        private readonly float startTime;

        public Timer() {
            startTime = Time.realtimeSinceStartup;
        }

        public float Duration {
            get {
                return Time.realtimeSinceStartup - startTime;
            }
        }
    }
}
