/*
 * Float output for many links, where SetValue pushes to each linked FloatInHook. The node-only
 * constructor leaves the puller null.
 */
using UnityEngine;

public class FloatOutHook : OutHook<FloatInHook, float> {
    public FloatOutHook() {
    }
    public FloatOutHook(BehaviorTreeNode node)
        : this(node, null) { }
    public FloatOutHook(BehaviorTreeNode node, ValuePuller<float> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(float value) {
        foreach (FloatInHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
