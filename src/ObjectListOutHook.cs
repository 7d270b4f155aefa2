/*
 * Output that builds a GameObject list on request through its sender delegate, returning null when
 * no sender was given.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectListOutHook : NodeHook<ObjectListInHook> {
    private ObjectListSender sender;
    public ObjectListOutHook(BehaviorTreeNode node, ObjectListSender sender)
        : base(node, true) { this.sender = sender; }

    public List<GameObject> GetObjectList() {
        if (sender == null) {
            return null;
        }
        return sender();
    }
}
