/*
 * Pushes a Shader forward by calling SetValue on every linked ShaderInHook. With no links, nothing
 * happens.
 */
using UnityEngine;

public class ShaderOutHook : OutHook<ShaderInHook, Shader> {
    public ShaderOutHook() { }
    public ShaderOutHook(BehaviorTreeNode node, ValuePuller<Shader> puller) : base(node, puller, true) { }

    public override void SetValue(Shader value) {
        foreach (ShaderInHook i in Hooks) {
            i.SetValue(value);
        }
    }
}
