/*
 * A Timer tagged with an integer id, which TrackedEventQueue uses for lookup.
 */
namespace AnalyticsWrapperInternal {
    public abstract class TrackedEvent : Timer {
        public readonly int id;

        protected TrackedEvent(int id) {
            this.id = id;
        }
    }
}
