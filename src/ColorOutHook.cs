/*
 * Color output that fans out. SetValue passes the color to every linked ColorInHook, in list
 * order.
 */
using UnityEngine;

public class ColorOutHook : OutHook<ColorInHook, Color> {
    public ColorOutHook() {

    }
    public ColorOutHook(BehaviorTreeNode node, ValuePuller<Color> puller)
        : base(node, puller, true) {

    }

    public override void SetValue(Color value) {
        foreach (ColorInHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
