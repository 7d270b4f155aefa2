namespace Utilities
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Threading;

    public static class Analytics
    {
        private static IAnalytics plugins = PluginFactory.UtilityPlugins;

        /// <summary>
        /// Sends data to flurry. Use therefore to log events. Scheduled in loom when called off the main thread.
        /// </summary>
        /// <param name="eventName">the name of the event</param>
        /// <param name="paramsData">the parameters as dictionary. pass this WITHOUT the event name (i.e pass the Key/Value pair as a dictionary)</param>
        public static void FlurryLog(string eventName, Dictionary<string, string> paramsData)
        {           
            // Copies are taken so the queued lambda captures these references.
            string localEventName = eventName;
            Dictionary<string, string> localParamsData = paramsData;

            // Only a thread with this exact name counts as the main thread. Any other thread,
            // including an unnamed main thread, goes through Loom.
            if (Thread.CurrentThread.Name == "Galdarix Main Thread")
            {
                //Custom Event
                plugins.FlurryLog(localEventName, localParamsData);
            }
            else
            {
                Loom.QueueOnMainThread(() =>
                    {
                        //Custom Event
                        plugins.FlurryLog(localEventName, localParamsData);
                    });
            }
        }
    }
}
