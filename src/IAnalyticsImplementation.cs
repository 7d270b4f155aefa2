// A destination of analytics events: it keeps the events of its kinds and sends them on when
// fired.
public interface IAnalyticsImplementation
{
	void AddEvent(AnalyticEvent analyticEvent);

	void FireEvents();
}

// The configuration of an implementation, as read from the app configuration.
public interface IAnalyticsImplementationData
{
	IAnalyticsImplementation Create();
}
