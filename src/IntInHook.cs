/*
 * Single-link int input that returns 0 when unlinked. The node-only constructor leaves no pusher,
 * so SetValue does nothing.
 */
using UnityEngine;

public class IntInHook : InHook<IntOutHook, int> {
    public IntInHook() {

    }
    public IntInHook(BehaviorTreeNode node)
        : this(node, null) { }
    public IntInHook(BehaviorTreeNode node, ValuePusher<int> pusher)
        : base(node, pusher, false) {

    }

    public override int GetValue() {
        if (Hook == null) {
            return 0;
        }
        return Hook.GetValue();
    }
}
