/*
 * Single-link Vector3 input that returns Vector3.zero when unlinked. The node-only constructor
 * leaves no pusher, so values set on it are dropped.
 */
using UnityEngine;

public class Vector3InHook : InHook<Vector3OutHook, Vector3> {
    public Vector3InHook() {

    }
    public Vector3InHook(BehaviorTreeNode node)
        : this(node, null) { }
    public Vector3InHook(BehaviorTreeNode node, ValuePusher<Vector3> pusher)
        : base(node, pusher, false) {
    }

    public override Vector3 GetValue() {
        if (Hook == null) {
            return Vector3.zero;
        }
        return Hook.GetValue();
    }
}
