/*
 * Pushes a Material forward by calling SetValue on every linked MaterialInHook. With no links,
 * nothing happens.
 */
using UnityEngine;

public class MaterialOutHook : OutHook<MaterialInHook, Material> {
    public MaterialOutHook() { }
    public MaterialOutHook(BehaviorTreeNode node, ValuePuller<Material> puller) : base(node, puller, true) { }

    public override void SetValue(Material value) {
        foreach (MaterialInHook o in Hooks) {
            o.SetValue(value);
        }
    }
}
