/*
 * Back end that writes each queued event to the debug log as one line, emptying the queue as it
 * goes.
 */
using System.Collections;
using System.Collections.Generic;

public class AnalyticsDebugImplementation : AAnalyticsImplementation
{
    SerializationHandler serializationHandler = new SerializationHandler();

    public AnalyticsDebugImplementation(AnalyticInterface interfaces)
        : base(interfaces) { }

    protected override void EventQueueFire(Queue<AnalyticEvent> queue)
    {
        while (queue.Count > 0)
        {
            var analyticEvent = queue.Dequeue();

            string log = analyticEvent.name;

            // Each pair appends "; key, value", with the value passed through the serializer, so
            // an event "share" with one entry logs as "share; url, " followed by that serialized
            // value.
            foreach (KeyValuePair<string, object> data in analyticEvent.data)
                log += "; " + data.Key + ", " + serializationHandler.Serialize(data.Value, false);

            Utilities.Log.Debug("Analytics Debug Implementation: Firing Event: " + log);
        }
    }
}
