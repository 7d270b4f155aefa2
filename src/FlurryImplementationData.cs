/*
 * Serializable settings that build a FlurryImplementation, filling in a default serializer when
 * none was given and passing along the table of allowed parameter keys for each event name.
 * Equality checks the interface flags and that both tables hold equivalent key sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FlurryImplementationData : IAnalyticsImplementationData
{
    AnalyticInterface interfaces;
    SerializationDelegate serializer;
    /// <summary>
    /// Each created implementation receives this same dictionary by reference, so all of them share
    /// it.
    /// </summary>
    Dictionary<string, HashSet<string>> acceptableKeys = new Dictionary<string, HashSet<string>>();

    public FlurryImplementationData() { }

    public FlurryImplementationData(AnalyticInterface interfaces, SerializationDelegate serializer)
    {
        this.interfaces = interfaces;
        this.serializer = serializer;
    }

    public IAnalyticsImplementation Create()
    {
        if (serializer == null)
        {
            // The default is stored in the field, so later Create calls reuse it.
            serializer = IOManager.ProcessAnalyticProperties;
        }

        return new FlurryImplementation(interfaces, serializer, this.acceptableKeys);
    }

    public override bool Equals(object otherObject)
    {
        FlurryImplementationData other = otherObject as FlurryImplementationData;

        if (other == null)
        {
            return false;
        }

        return (interfaces == other.interfaces)	&& this.acceptableKeys.Equivalent<string, HashSet<string>>(other.acceptableKeys, new AcceptableKeyValueCompare());
    }

    private class AcceptableKeyValueCompare : IEqualityComparer<HashSet<string>>
    {
        public bool Equals(HashSet<string> source, HashSet<string> other)
        {
            if (source == other)
                return true;
            if (source == null || other == null)
                return false;

            // The count check is a quick exit before SetEquals; the same reference, or two nulls,
            // matches at once.
            if (source.Count != other.Count)
                return false;
            return source.SetEquals(other);
        }

        public int GetHashCode(HashSet<string> item) 
        {
            return item.GetHashCode();
        }
    }


    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
