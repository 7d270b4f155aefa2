/*
 * Pulls a Shader from the linked out-hook on GetValue, returning null when no out-hook is
 * connected.
 */
using UnityEngine;

public class ShaderInHook : InHook<ShaderOutHook, Shader> {
    public ShaderInHook() { }
    public ShaderInHook(BehaviorTreeNode node, ValuePusher<Shader> pusher) : base(node, pusher, false) { }

    public override Shader GetValue() {
        if (Hook == null) return null;
        return Hook.GetValue();
    }
}
