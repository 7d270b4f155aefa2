/*
 * Vector3 output for many links. SetValue hands the vector to every linked Vector3InHook.
 */
using UnityEngine;

public class Vector3OutHook : OutHook<Vector3InHook, Vector3> {
    public Vector3OutHook() {
    }
    public Vector3OutHook(BehaviorTreeNode node, ValuePuller<Vector3> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(Vector3 value) {
        foreach (Vector3InHook hook in Hooks) {
            hook.SetValue(value);
        }
    }

}
