/*
 * Single-link Vector4 input that returns Vector4.zero when unlinked. The node-only constructor
 * leaves no pusher, so values set on it are dropped.
 */
using UnityEngine;

public class Vector4InHook : InHook<Vector4OutHook, Vector4> {
    public Vector4InHook() {

    }
    public Vector4InHook(BehaviorTreeNode node)
        : this(node, null) { }
    public Vector4InHook(BehaviorTreeNode node, ValuePusher<Vector4> pusher)
        : base(node, pusher, false) {
    }

    public override Vector4 GetValue() {
        if (Hook == null) {
            return Vector4.zero;
        }
        return Hook.GetValue();
    }
}
