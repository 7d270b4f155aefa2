/*
 * Pulls a Texture from the linked out-hook on GetValue, returning null when no out-hook is
 * connected.
 */
using UnityEngine;

public class TextureInHook : InHook<TextureOutHook, Texture> {
    public TextureInHook() { }
    public TextureInHook(BehaviorTreeNode node, ValuePusher<Texture> pusher) : base(node, pusher, false) { }

    public override Texture GetValue() {
        if (Hook == null) return null;
        return Hook.GetValue();
    }
}
