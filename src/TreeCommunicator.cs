/*
 * Shared store of values, keyed first by target ID and then by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeCommunicator : MonoBehaviour {
    // This maps the target ID to Dictionary( key = (string), value = ObjectHolder )
    private Dictionary<string, Dictionary<string, ObjectHolder>> values = new Dictionary<string, Dictionary<string, ObjectHolder>>();

    public ObjectHolder GetRef(string target, string key)
    {
        // Both levels are created on demand, so the first request for a pair makes a holder and
        // later requests return that same holder, letting callers share a value through Obj.
        if (!values.ContainsKey(target))
            values.Add(target, new Dictionary<string, ObjectHolder>());

        if (!values[target].ContainsKey(key))
            values[target].Add(key, new ObjectHolder(new object()));
        
        return values[target][key];
    }
}
