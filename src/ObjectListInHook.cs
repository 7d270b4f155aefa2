/*
 * Input for a list of GameObjects, taken from the first linked ObjectListOutHook. Returns null
 * when nothing is linked.
 */
using System.Collections.Generic;

using UnityEngine;
public class ObjectListInHook : NodeHook<ObjectListOutHook> {

    public ObjectListInHook(BehaviorTreeNode node)
        : base(node, true) { }

    public ObjectListInHook(BehaviorTreeNode node, bool hasMultipleHooks)
        : base(node, hasMultipleHooks) { }

    public List<GameObject> GetObjectList() {
        if (Hook == null) {
            return null;
        }
        return Hook.GetObjectList();
    }
}
