/*
 * Single-link Vector2 input that reads from its linked Vector2OutHook, or returns Vector2.zero
 * when unlinked.
 */
using UnityEngine;

public class Vector2InHook : InHook<Vector2OutHook, Vector2> {
    public Vector2InHook() {

    }
    public Vector2InHook(BehaviorTreeNode node, ValuePusher<Vector2> pusher)
        : base(node, pusher, false) {
    }

    public override Vector2 GetValue() {
        if (Hook == null) {
            return Vector2.zero;
        }
        return Hook.GetValue();
    }
}
