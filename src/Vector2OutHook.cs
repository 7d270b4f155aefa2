/*
 * Vector2 output for many links. SetValue hands the vector to every linked Vector2InHook.
 */
using UnityEngine;

public class Vector2OutHook : OutHook<Vector2InHook, Vector2> {
    public Vector2OutHook() {
    }
    public Vector2OutHook(BehaviorTreeNode node, ValuePuller<Vector2> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(Vector2 value) {
        foreach (Vector2InHook hook in Hooks) {
            hook.SetValue(value);
        }
    }

}
