// Collects the events of the reporters and passes them to the implementations, on a timer of
// flushInterval or when forced.
public interface IAnalyticsManager
{
	double flushInterval { get; set; }

	void StartFlushTimer();

	void StopFlushTimer();

	void AddImplementation(IAnalyticsImplementation implementation);

	void RemoveAllImplementations();

	void AddReporter(IAnalyticsReporter reporter);

	void RemoveAllReporters();

	void EnqueueEvent(AnalyticEvent analyticEvent);

	void EnqueueEvents(AnalyticEvent[] analyticEvents);

	void ForceEventFlush();
}
