/*
 * Vector4 output that forwards each SetValue to every linked Vector4InHook. The node-only
 * constructor leaves its puller null.
 */
using UnityEngine;

public class Vector4OutHook : OutHook<Vector4InHook, Vector4> {
    public Vector4OutHook() {
    }
    public Vector4OutHook(BehaviorTreeNode node)
        : this(node, null) { }
    public Vector4OutHook(BehaviorTreeNode node, ValuePuller<Vector4> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(Vector4 value) {
        foreach (Vector4InHook hook in Hooks) {
            hook.SetValue(value);
        }
    }

}
