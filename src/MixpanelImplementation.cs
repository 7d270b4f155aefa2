/*
 * Back end that sends queued events to Mixpanel over HTTP from the thread pool. Under the base
 * lock, FireEvents adds the token to each event, moves the events into a list and clears the
 * queue, then splits them into batches of at most 50. On a worker thread each batch is serialized
 * and encoded into the request address, and a failure there is only logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utilities;
using System.Net;
using System.Text;
using System.Threading;
using System.Linq;

public class MixpanelImplementation : AAnalyticsImplementation
{
    const string MIX_PANEL_ROOT = "https://api.mixpanel.com/track/?ip=1&data=";
    const int MAX_BATCH_SIZE = 50;
    string mixpanelToken;
    SerializationDelegate mixpanelSerializer;
    /// <summary>
    /// Serializes GetURL calls, because several batches can run on worker threads at once.
    /// </summary>
    private readonly object urlLock = new object();

    public MixpanelImplementation(AnalyticInterface interfaces, string token, SerializationDelegate serializer)
        : base(interfaces)
    {
        this.mixpanelToken = token;
        this.mixpanelSerializer = serializer;
    }

    protected override void EventQueueFire(Queue<AnalyticEvent> queue)
    {
        if (queue.Count > 0)
        {
            FireEvents(queue);
        }
    }

    private void FireEvents(Queue<AnalyticEvent> queue)
    {
        if (queue == null)
        {
            ErrorSystem.RaiseSoftError(new NullReferenceException("MixpanelImplementation: FireEvents: Event Queue Null"));
            return;
        }

        List<AnalyticEvent> events = queue.ToList();
        // Dictionary.Add throws if an event already holds the token key, and the events are then
        // neither sent nor cleared from the queue.
        events.ForEach(x => x.data.Add(AnalyticsKeys.TOKEN, this.mixpanelToken));
        queue.Clear();

        if (events.Count <= MAX_BATCH_SIZE)
        {
            SendEventsAsync(events);
        }
        else
        {
            // 120 events give batches starting at 0, 50 and 100, and the last one shrinks to 120 -
            // 100 = 20 events.
            for (int i = 0, imax = events.Count; i < imax; i += MAX_BATCH_SIZE)
            {
                int count = MAX_BATCH_SIZE;
                if (i + count >= imax)
                {
                    count = imax - i;
                }
                List<AnalyticEvent> batchEvent = events.GetRange(i, count);
                SendEventsAsync(batchEvent);
            }
            // GetRange copied each batch into its own list, so clearing here does not touch
            // batches still waiting on worker threads.
            events.Clear();
        }
    }

    private void SendEventsAsync(List<AnalyticEvent> analyticEvents)
    {
        ThreadPool.QueueUserWorkItem(delegate (object state)
        {
            try
            {
                // Any exception here, including a failed request, becomes a single warning, and
                // the batch is not retried.
                string url = GetURL(analyticEvents);
                WebRequestSendEvent(url);
            }
            catch (Exception e)
            {
                Log.Warning("MixPanelImplementation: SendEventsAsync: Send Error: " + e.Message);
            }
        });
    }

    string GetURL(List<AnalyticEvent> events)
    {
        lock (urlLock)
        {
            string pData = GetPropertyString(events);
            byte[] pDataBytes = Encoding.UTF8.GetBytes(pData);
            if (pDataBytes == null)
            {
                ErrorSystem.RaiseSoftError(new Exception("null byteString from " + pData));
                return null;
            }
            // The serialized batch is UTF-8 encoded and then Base64 encoded, so the text "ab"
            // becomes "YWI=".
            string url = MIX_PANEL_ROOT + Convert.ToBase64String(pDataBytes);

            return url;
        }
    }

    private string GetPropertyString(List<AnalyticEvent> data)
    {
        string serializedValues = string.Empty;

        try
        {
            // A serializer failure yields an empty string, which is still encoded and sent.
            serializedValues = mixpanelSerializer(data);
        }
        catch (Exception e)
        {
            Log.Warning("MixPanelImplementation: GetPropertyString: Serilization Error: " + e.Message);
        }

        return serializedValues;
    }

    void WebRequestSendEvent(string url)
    {
        WebRequest request = WebRequest.Create(url);
        request.Credentials = CredentialCache.DefaultCredentials;
        // Get the response.  
        using (request.GetResponse())
        {
        }
    }
}
