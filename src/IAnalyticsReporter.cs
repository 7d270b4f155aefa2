using System;

// A source of analytics events. The manager hands it the methods that take its events.
public interface IAnalyticsReporter
{
	void RegisterEnqueueMethods(Action<AnalyticEvent> enqueueEvent, Action<AnalyticEvent[]> enqueueEvents, Action forceFlush);
}
