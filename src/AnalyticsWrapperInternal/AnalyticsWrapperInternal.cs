/*
 * Helpers for timing and recording analytics events. EventTimer keeps one running Timer per string
 * key: StartEvent begins it, GetEventDuration reads the elapsed time without stopping it, and
 * StopEvent reads it and forgets the key so the key can be started again. OutsideActivityEvent is
 * a tracked event carrying a type, a name, a url, two counters and three identifiers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Utilities;
using Debug = UnityEngine.Debug;

namespace AnalyticsWrapperInternal
{
    public class EventTimer
    {
        /// <summary>
        /// An entry lives from StartEvent until StopEvent; a key that is never stopped stays here.
        /// </summary>
        readonly Dictionary<string, Timer> events = new Dictionary<string, Timer>();

        public EventTimer() { }

        public bool StartEvent(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                Utilities.Log.Error("Analytics Wrapper Internal: Event Timer: Start Timer: Key was null or emptry"); 
                return false;
            }

            // A second start for a running key returns false and keeps the original timer, so its
            // duration still counts from the first start.
            if (events.ContainsKey(key))
            {
                return false; 
            }

            events.Add(key, new Timer()); 
            return true; 
        }

        public float? GetEventDuration(string key)
        {
            // Null means either an empty key or no running timer for it, and the result alone
            // can't tell which.
            float? result = null;

            if (string.IsNullOrEmpty(key))
            {
                Utilities.Log.Error("Analytics Wrapper Internal: Event Timer: Get Event Duration: Key was null or emptry");
            }
            else if (events.ContainsKey(key))
            {
                result = events[key].Duration; 
            }

            return result; 
        }

        public float? StopEvent(string key)
        {
            float? result = null; 

            if (string.IsNullOrEmpty(key))
            {
                Utilities.Log.Error("Analytics Wrapper Internal: Event Timer: Stop Event: Key was null or emptry");
            }
            else if (events.ContainsKey(key))
            {
                // The duration is read before removal, so the returned value is the final elapsed
                // time; an unknown key returns null without logging.
                result = events[key].Duration;
                events.Remove(key); 
            }

            return result; 
        }
    }

    public class OutsideActivityEvent : TrackedEvent
    {
        public readonly string type;
        public readonly string name;
        public readonly string url;
        public readonly int experienceCount;
        public readonly int targetCount;
        public readonly string experienceId;
        public readonly string targetId;
        public readonly string projectId;

        public OutsideActivityEvent(int id, string type, string name, string url, int experienceCount, int targetCount, string experienceId, string targetId, string projectId) : base(id)
        {
            this.type = type;
            this.name = name;
            this.url = url;
            this.experienceCount = experienceCount;
            this.targetCount = targetCount;
            this.experienceId = experienceId;
            this.targetId = targetId;
            this.projectId = projectId;
        }



        /// <summary>
        /// The counts are left out of the text; only the id and the string fields appear.
        /// </summary>
        public override string ToString()
        {
            return 
                string.Format("id: \"{0}\", type: \"{1}\", name: \"{2}\", url: \"{3}\", experienceId: \"{4}\", targetId: \"{5}\", projectId: \"{6}\"", id, type, name, url, experienceId, targetId, projectId);
        }
    }
}
