/*
 * Back end that forwards queued events to Flurry one at a time. EventQueueFire copies the queue
 * into a list and clears it while the base lock is held. Each event whose name appears in
 * acceptableKeys is then cut down to its allowed parameters as strings and logged, unless more
 * than ten remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utilities;
using System.Linq;

public class FlurryImplementation : AAnalyticsImplementation
{
    private const int MAX_PARAMS = 10;
    private SerializationDelegate serializer;
    private Dictionary<string, HashSet<string>> acceptableKeys;

    public FlurryImplementation(AnalyticInterface interfaces, SerializationDelegate serializer, Dictionary<string, HashSet<string>> acceptableKeys)
        : base(interfaces) { this.serializer = serializer; this.acceptableKeys = acceptableKeys; }

    protected override void EventQueueFire(Queue<AnalyticEvent> queue)
    {
        if (queue == null)
        {
            ErrorSystem.RaiseSoftError(new NullReferenceException("FlurryImplementation: FireEvents: Event Queue Null"));
            return;
        }

        if (queue.Count > 0)
        {
            // Copying and then clearing leaves the shared queue empty before any logging, so this
            // back end sends each event at most once.
            List<AnalyticEvent> events = queue.ToList();
            queue.Clear(); 
            FireEvents(events); 
        } 
    }

    private void FireEvents(List<AnalyticEvent> analyticEvents)
    {
        foreach (AnalyticEvent analyticEvent in analyticEvents)
        {
            // Events whose name has no entry are dropped without a message.
            if (acceptableKeys.ContainsKey(analyticEvent.name))
            {
                Dictionary<string, string> flurryParams;
                int logParams = GetFlurryData(analyticEvent.data, acceptableKeys[analyticEvent.name], out flurryParams);
                // Only kept parameters count: an event with 14 data entries, 10 of them allowed,
                // still sends, while 11 allowed entries log a warning and the event is lost.
                if (logParams <= MAX_PARAMS)
                {
                    Analytics.FlurryLog(analyticEvent.name, flurryParams);
                }
                else
                {
                    Utilities.Log.Warning(string.Format("FlurryImplementation: FireEvents: Cannot send the event {0} with the {1} parameters {2} due to Flurry's limit on number of allowed parameters per event is {3}.", analyticEvent.name, logParams.ToString(), serializer(flurryParams), MAX_PARAMS.ToString()));
                }
            }
        }
    }

    private int GetFlurryData(Dictionary<string, object> data, HashSet<string> allowedEventKeys, out Dictionary<string, string> flurryParams)
    {
        flurryParams = new Dictionary<string, string>();

        foreach (string otherKey in allowedEventKeys)
        {
            if (data.ContainsKey(otherKey))
            {
                // Only keys that are in both the allowed set and the data are kept; a null value
                // becomes an empty string and any other value uses ToString.
                flurryParams.Add(otherKey, data[otherKey] != null ? data[otherKey].ToString() : string.Empty);
            } 
        }

        return flurryParams.Count; 
    }
}
