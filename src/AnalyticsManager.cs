using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Hands every event to all implementations, each of which keeps only the events of its own kinds,
/// and fires the implementations every flushInterval seconds and on ForceEventFlush.
/// The timed flush runs on a thread-pool timer: the implementations are made for any thread (each
/// locks its own queue, Flurry queues its native call on the main thread through Loom, Mixpanel
/// sends on the pool, the writer only touches its file), so a flush never waits for a frame.
/// </summary>
public class AnalyticsManager : IAnalyticsManager
{
	private readonly List<IAnalyticsImplementation> implementations = new List<IAnalyticsImplementation>();
	private readonly List<IAnalyticsReporter> reporters = new List<IAnalyticsReporter>();
	private readonly List<AnalyticEvent> waitingEvents = new List<AnalyticEvent>();
	private readonly object listsLock = new object();
	private readonly object timerLock = new object();
	private Timer flushTimer;
	private int timedFlushRunning;

	/// <summary>
	/// Seconds between two timed flushes. A new value takes effect at the next StartFlushTimer.
	/// </summary>
	public double flushInterval { get; set; }

	/// <summary>
	/// The timer runs from construction, so events are flushed before any configuration arrives.
	/// </summary>
	public AnalyticsManager(double flushInterval)
	{
		this.flushInterval = flushInterval;
		StartFlushTimer();
	}

	/// <summary>
	/// Restarts the timer with the current flushInterval; the first timed flush comes one interval
	/// later. An interval of zero or less leaves the timer off, so only forced flushes happen.
	/// </summary>
	public void StartFlushTimer()
	{
		lock (timerLock)
		{
			StopFlushTimer();

			if (flushInterval <= 0)
			{
				Utilities.Log.Warning("Analytics Manager: Start Flush Timer: Flush interval " + flushInterval + " is not positive, events are only sent when forced");
				return;
			}

			TimeSpan interval = TimeSpan.FromSeconds(flushInterval);
			flushTimer = new Timer(OnFlushTimer, null, interval, interval);
		}
	}

	/// <summary>
	/// A timed flush already running finishes; no new one starts until StartFlushTimer.
	/// </summary>
	public void StopFlushTimer()
	{
		lock (timerLock)
		{
			if (flushTimer != null)
			{
				flushTimer.Dispose();
				flushTimer = null;
			}
		}
	}

	public void AddImplementation(IAnalyticsImplementation implementation)
	{
		if (implementation == null)
		{
			Utilities.Log.Warning("Analytics Manager: Add Implementation: Implementation was null");
			return;
		}

		lock (listsLock)
		{
			implementations.Add(implementation);
		}
	}

	/// <summary>
	/// Events still queued in the removed implementations are dropped with them.
	/// </summary>
	public void RemoveAllImplementations()
	{
		lock (listsLock)
		{
			implementations.Clear();
		}
	}

	/// <summary>
	/// Hands the reporter this manager's enqueue and flush methods.
	/// </summary>
	public void AddReporter(IAnalyticsReporter reporter)
	{
		if (reporter == null)
		{
			Utilities.Log.Warning("Analytics Manager: Add Reporter: Reporter was null");
			return;
		}

		lock (listsLock)
		{
			reporters.Add(reporter);
		}

		reporter.RegisterEnqueueMethods(EnqueueEvent, EnqueueEvents, ForceEventFlush);
	}

	/// <summary>
	/// Only forgets the reporters: a reporter keeps the methods it was given and may still enqueue.
	/// </summary>
	public void RemoveAllReporters()
	{
		lock (listsLock)
		{
			reporters.Clear();
		}
	}

	/// <summary>
	/// Each implementation gets its own copy of the event data, because an implementation may change
	/// it (Mixpanel adds its token) and must not change what the others send. An event arriving
	/// while there are no implementations (before the configuration) waits for them.
	/// </summary>
	public void EnqueueEvent(AnalyticEvent analyticEvent)
	{
		if (analyticEvent == null)
		{
			Utilities.Log.Warning("Analytics Manager: Enqueue Event: Event was null");
			return;
		}

		HandOutEvents(analyticEvent);
	}

	public void EnqueueEvents(AnalyticEvent[] analyticEvents)
	{
		if (analyticEvents == null)
		{
			return;
		}

		foreach (AnalyticEvent analyticEvent in analyticEvents)
		{
			EnqueueEvent(analyticEvent);
		}
	}

	/// <summary>
	/// Fires every implementation at once, on the calling thread.
	/// </summary>
	public void ForceEventFlush()
	{
		FireEvents();
	}

	private void OnFlushTimer(object state)
	{
		// A tick that comes while the last timed flush still runs is skipped.
		if (Interlocked.CompareExchange(ref timedFlushRunning, 1, 0) != 0)
		{
			return;
		}

		try
		{
			FireEvents();
		}
		finally
		{
			Interlocked.Exchange(ref timedFlushRunning, 0);
		}
	}

	/// <summary>
	/// A failing implementation is logged and does not keep the others from sending; nothing may
	/// escape, as an exception on the timer thread would end the app.
	/// </summary>
	private void FireEvents()
	{
		HandOutEvents(null);

		foreach (IAnalyticsImplementation implementation in GetImplementations())
		{
			try
			{
				implementation.FireEvents();
			}
			catch (Exception e)
			{
				ErrorSystem.RaiseSoftError(new Exception("Analytics Manager: Fire Events: " + implementation.GetType().Name + " failed: " + e.Message, e));
			}
		}
	}

	// The waiting events, then the new one, to every implementation; with none they all wait.
	private void HandOutEvents(AnalyticEvent newEvent)
	{
		IAnalyticsImplementation[] targets;
		AnalyticEvent[] events;

		lock (listsLock)
		{
			if (newEvent != null)
			{
				waitingEvents.Add(newEvent);
			}

			targets = implementations.ToArray();

			if (targets.Length == 0)
			{
				return;
			}

			events = waitingEvents.ToArray();
			waitingEvents.Clear();
		}

		foreach (AnalyticEvent analyticEvent in events)
		{
			foreach (IAnalyticsImplementation implementation in targets)
			{
				implementation.AddEvent(new AnalyticEvent(analyticEvent.name, new Dictionary<string, object>(analyticEvent.data), analyticEvent.membership));
			}
		}
	}

	// A copy, so enqueueing and flushing never hold the lock while an implementation works.
	private IAnalyticsImplementation[] GetImplementations()
	{
		lock (listsLock)
		{
			return implementations.ToArray();
		}
	}
}
