/*
 * Int output that forwards each SetValue to every linked IntInHook.
 */
using UnityEngine;

public class IntOutHook : OutHook<IntInHook, int> {
    public IntOutHook() {
    }
    public IntOutHook(BehaviorTreeNode node, ValuePuller<int> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(int value) {
        foreach (IntInHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
