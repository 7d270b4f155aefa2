/*
 * Single-link bool input that reads its value from the linked BoolOutHook, or returns false when
 * nothing is linked.
 */
using UnityEngine;

public class BoolInHook : InHook<BoolOutHook, bool> {
    public BoolInHook() {

    }
    public BoolInHook(BehaviorTreeNode node, ValuePusher<bool> pusher)
        : base(node, pusher, false) {

    }

    public override bool GetValue() {
        if (Hook == null) {
            return false;
        }
        return Hook.GetValue();
    }
}
