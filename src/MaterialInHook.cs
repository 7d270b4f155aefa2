/*
 * Pulls a Material from the linked out-hook on GetValue, returning null when no out-hook is
 * connected.
 */
using UnityEngine;

public class MaterialInHook : InHook<MaterialOutHook, Material> {
    public MaterialInHook() { }
    public MaterialInHook(BehaviorTreeNode node, ValuePusher<Material> pusher) : base(node, pusher, false) { }

    public override Material GetValue() {
        if (Hook == null) return null;
        return Hook.GetValue();
    }
}
