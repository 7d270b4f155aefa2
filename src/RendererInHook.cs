/*
 * Single-link input that asks its first linked RendererOutHook for a Renderer.
 */
using UnityEngine;

public class RendererInHook : NodeHook<RendererOutHook> {
    public RendererInHook(BehaviorTreeNode node)
        : base(node, false) { }

    public Renderer GetRenderer() {
        return Hook.GetRenderer();
    }


}
