/*
 * Serializable settings that build a MixpanelImplementation from interface flags, a token and a
 * serializer. A missing token raises a soft error but the implementation is still built, and a
 * missing serializer is replaced by the default and stored. Equality compares the token and the
 * flags.
 */
using UnityEngine;

[System.Serializable]
public class MixpanelImplementationData : IAnalyticsImplementationData
{
    AnalyticInterface interfaces;
    string token;
    SerializationDelegate serializer;

    public MixpanelImplementationData() { }

    public MixpanelImplementationData(AnalyticInterface interfaces, string token, SerializationDelegate serializer)
    {
        this.interfaces = interfaces;
        this.token = token;
        this.serializer = serializer;
    }

    public IAnalyticsImplementation Create()
    {
        if (string.IsNullOrEmpty(token))
        {
            // The error is raised, not thrown, so Create carries on and events carry a null or
            // empty token.
            Utilities.ErrorSystem.RaiseSoftError(new System.MissingFieldException("Mixpanel Implementation Data: Create: No Token")); 
        }

        if (serializer == null)
        {
            serializer = IOManager.ProcessAnalyticProperties;
        }

        return new MixpanelImplementation(interfaces, token, serializer);
    }

    public override bool Equals(object obj)
    {
        MixpanelImplementationData mixpanelData = obj as MixpanelImplementationData;
        if (mixpanelData == null)
        {
            return false;
        }

        return (token == mixpanelData.token) && (interfaces == mixpanelData.interfaces);
    }
} 
