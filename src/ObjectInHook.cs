/*
 * Input hook that collects GameObjects from linked ObjectOutHooks. By default it accepts many
 * links.
 */
using System.Collections.Generic;

using UnityEngine;
public class ObjectInHook : NodeHook<ObjectOutHook> {

    public ObjectInHook(BehaviorTreeNode node)
        : base(node, true) { }

    public ObjectInHook(BehaviorTreeNode node, bool hasMultipleHooks)
        : base(node, hasMultipleHooks) { }

    public GameObject GetObject() {
        if (Hook == null) {
            return null;
        }
        return Hook.GetObject();
    }

    /// <summary>
    /// One entry per link, in link order. An output without a sender adds null, and with no links
    /// the list is empty.
    /// </summary>
    public List<GameObject> GetObjects() {
        List<GameObject> objects = new List<GameObject>();
        foreach (ObjectOutHook hook in Hooks) {
            objects.Add(hook.GetObject());
        }
        return objects;
    }
}
