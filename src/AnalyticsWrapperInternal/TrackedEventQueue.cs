/*
 * Keeps pending tracked events in arrival order and issues their ids from a
 * Utilities.PlayerPrefCounter built from the given key. Callers read IncrementId, build an event
 * with that id, Add it, and later take it out by id with GetTrackedEvent, which normally finds it
 * at the head. The queue lives only in memory and is not synchronized.
 */
using System.Collections.Generic;
using System.Text;

namespace AnalyticsWrapperInternal {
    public class TrackedEventQueue<T> where T : TrackedEvent {
        private Queue<T> trackedEvents = new Queue<T>();
        private readonly Utilities.PlayerPrefCounter eventTracker;

        public TrackedEventQueue(string eventCountKey) {
            eventTracker = new Utilities.PlayerPrefCounter(eventCountKey);
        }

        public bool IsEmpty {
            get {
                return trackedEvents.Count == 0;
            }
        }

        public T Peek {
            get {
                return trackedEvents.Peek();
            }
        }

        /// <summary>
        /// Each read calls IncrementCount, so read it once per event.
        /// </summary>
        public int IncrementId {
            get {
                return eventTracker.IncrementCount();
            }
        }

        /// <summary>
        /// Returns the event's own id; it does not assign one.
        /// </summary>
        public int Add(T trackedEvent) {
            trackedEvents.Enqueue(trackedEvent);
            return trackedEvent.id;
        }

        // This function is meant to start from the begining and find a tracker event. It will search the rest of the queue to ensure it isn't busted.
        public T GetTrackedEvent(int id) {
            if (trackedEvents.Count == 0) {
                Utilities.Log.Error("Tracked Event Queue: Get Tracked Event: No current tracked events.");
                return null;
            }

            // An empty queue returns null after logging. Fast path: if the head matches, it is
            // dequeued. Otherwise the queue is copied to a list, the first match is removed and
            // the queue is rebuilt in the remaining order. For example, queue [3,4,5] with id 4
            // returns 4 and leaves [3,5]. No match returns null and leaves the queue unchanged.
            T result = trackedEvents.Peek();
            if (result.id != id) {
                List<T> listEvents = new List<T>(trackedEvents.ToArray());
                result = listEvents.Find(e => e.id == id);
                if (result != null) {
                    listEvents.Remove(result);
                    trackedEvents = new Queue<T>(listEvents);

                    Utilities.Log.Error("Tracked Event Queue: Get Tracked Event: Queue was out of order, ensure we are running this method after the end of each event.");
                    return result;
                }

                return null;
            }

            return trackedEvents.Dequeue();
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();

            foreach (T trackedEvent in trackedEvents) {
                if (trackedEvent == null) {
                    Utilities.Log.Error(string.Format("AnalyticsWrapperInternal.TrackedEventQueue<{0}>: ToString: There was a null in the tracked events.", typeof(T).ToString()));
                    continue;
                }

                builder.AppendFormat("[{0}]", trackedEvent.ToString());
            }

            return builder.ToString();
        }
    }
}
