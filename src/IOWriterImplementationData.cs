/*
 * Serializable settings that build an IOWriterImplementation from a file name, a byte limit and a
 * fixed serializer; equality compares only the interface flags.
 */
using UnityEngine;

[System.Serializable]
public class IOWriterImplementationData : IAnalyticsImplementationData
{
    AnalyticInterface interfaces;
    string filename;
    long maxSizeBytes;

    public IOWriterImplementationData() { }

    public IOWriterImplementationData(AnalyticInterface interfaces, string filename, long maxSizeBytes)
    {
        this.interfaces = interfaces;
        this.filename = filename;
        this.maxSizeBytes = maxSizeBytes;
    }

    public IAnalyticsImplementation Create()
    {
        // Unlike the Flurry and Mixpanel data, no serializer is stored here, so every instance
        // gets the same one.
        return new IOWriterImplementation(interfaces, filename, maxSizeBytes, IOManager.ProcessAnalyticProperties );
    }

    public override bool Equals(object obj)
    {
		IOWriterImplementationData ioWriterData = obj as IOWriterImplementationData;
        
        if (ioWriterData == null)
        {
            return false;
        }

        return (interfaces == ioWriterData.interfaces);
    }
}
