/*
 * Serializable settings that build an AnalyticsDebugImplementation with the stored interface
 * flags; two instances are equal when their flags match.
 */
using UnityEngine;

[System.Serializable]
public class AnalyticsDebugImplementationData : IAnalyticsImplementationData
{
    AnalyticInterface interfaces;

    /// <summary>
    /// Unless interfaces is filled in later, it stays zero, and a zero mask shares no bit with any
    /// membership.
    /// </summary>
    public AnalyticsDebugImplementationData() { }

    public AnalyticsDebugImplementationData(AnalyticInterface interfaces)
    {
        this.interfaces = interfaces;
    }

    public IAnalyticsImplementation Create()
    {
        return new AnalyticsDebugImplementation(interfaces);
    }

    public override bool Equals(object obj)
    {
        AnalyticsDebugImplementationData data = obj as AnalyticsDebugImplementationData;

        if (data == null)
        {
            return false;
        }

        return (interfaces == data.interfaces);
    }
}
