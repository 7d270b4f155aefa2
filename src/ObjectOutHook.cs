/*
 * Output that yields a GameObject by calling its sender delegate, or null without a sender.
 */
using UnityEngine;
public class ObjectOutHook : NodeHook<ObjectInHook> {
    private ObjectSender sender;

    public ObjectOutHook(BehaviorTreeNode node, ObjectSender sender)
        : base(node, true) { this.sender = sender; }

    public GameObject GetObject() {
        if (sender == null) {
            return null;
        }
        return sender();
    }
}
