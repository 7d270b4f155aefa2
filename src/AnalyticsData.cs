/*
 * Serializable settings that rebuild the shared analytics manager. Create stops its flush timer,
 * sets the interval, replaces every implementation and reporter with ones built from this data,
 * and then restarts the timer. Equals compares the implementations in order plus the flush
 * interval.
 */
using UnityEngine;

[System.Serializable]
public class AnalyticsData : ManagerDataBase
{
    public AnalyticsData() { }

    public AnalyticsData(IAnalyticsImplementationData[] implementations, double flushInterval)
    {
        this.implementationsData = implementations;
        this.flushInterval = flushInterval;
    }

    public IAnalyticsImplementationData[] implementationsData;
    public double flushInterval;

    public DataBase<IAnalyticsReporter, IAnalyticsManager>[] analyticReporters;

    public override ConfigurationBase Create(ApplicationManager container)
    {
        IAnalyticsManager analytics = container.AnalyticsManager;

        // The timer stays stopped for the whole rebuild and is restarted only after
        // implementations and reporters are both replaced.
        analytics.StopFlushTimer();

        analytics.flushInterval = flushInterval;

        analytics.RemoveAllImplementations();

        // implementationsData must be non-null here, unlike analyticReporters, which is checked
        // below; each entry builds a fresh implementation.
        foreach (IAnalyticsImplementationData analyticsImplementationData in implementationsData)
        {
            analytics.AddImplementation(analyticsImplementationData.Create());
        }

        analytics.RemoveAllReporters();

        if(analyticReporters != null)
            for (int i = 0, iMax = analyticReporters.Length; i < iMax; ++i)
            {
                analytics.AddReporter(analyticReporters[i].Create(analytics));
            }

        analytics.StartFlushTimer();

        // The manager is configured in place, so no configuration object is returned.
        return null;
    }

    public override bool Equals(object obj)
    {
        AnalyticsData analyticsData = obj as AnalyticsData;

        if (analyticsData == null)
        {
            return false;
        }

        // Order matters: the same implementations in a different order compare unequal, and
        // analyticReporters takes no part in the comparison.
        if (implementationsData.Length != analyticsData.implementationsData.Length)
        {
            return false;
        }

        for (int i = 0; i < implementationsData.Length; ++i)
        {
            if (!implementationsData[i].Equals(analyticsData.implementationsData[i]))
            {
                return false;
            }
        }

        return flushInterval == analyticsData.flushInterval;
    }
}
