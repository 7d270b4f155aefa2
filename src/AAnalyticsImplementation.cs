/*
 * Base for analytics back ends that buffers events and hands them to a subclass in bulk. AddEvent
 * and FireEvents take the same lock, so no event can be enqueued while EventQueueFire is draining
 * the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AAnalyticsImplementation : IAnalyticsImplementation
{
    public AAnalyticsImplementation(AnalyticInterface interfaces)
    {
        this.interfaces = interfaces;
    }

    protected AnalyticInterface interfaces { get; private set; }

    protected abstract void EventQueueFire(Queue<AnalyticEvent> queue);

    private readonly Queue<AnalyticEvent> eventQueue = new Queue<AnalyticEvent>();

    private readonly object modifyingQueueLock = new object();

    public void AddEvent(AnalyticEvent analyticEvent)
    {
        lock (modifyingQueueLock)
        {
            // Bitwise membership test: membership 3 with interfaces 2 gives 2, so the event is
            // queued, while membership 1 gives 0 and the event is dropped.
            if ((analyticEvent.membership & this.interfaces) != 0)
            {
                eventQueue.Enqueue(analyticEvent);
            }
        }
    }

    public void FireEvents()
    {
        lock (modifyingQueueLock)
        {
            EventQueueFire(eventQueue); 
        }
    }
}
