/*
 * Single-link float input that reads from its FloatOutHook, or returns 0 when unlinked. The
 * node-only constructor gives it no pusher, so values set on it are dropped.
 */
using UnityEngine;

public class FloatInHook : InHook<FloatOutHook, float> {
    public FloatInHook() {

    }
    public FloatInHook(BehaviorTreeNode node)
        : this(node, null) { }
    public FloatInHook(BehaviorTreeNode node, ValuePusher<float> pusher)
        : base(node, pusher, false) {

    }

    public override float GetValue() {
        if (Hook == null) {
            return 0.0f;
        }
        return Hook.GetValue();
    }
}
