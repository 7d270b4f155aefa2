/*
 * Multi-link output that supplies a Renderer by calling its sender delegate. Without a sender it
 * returns null.
 */
using UnityEngine;

public class RendererOutHook : NodeHook<RendererInHook> {
    private RendererSender sender;

    public RendererOutHook(BehaviorTreeNode node, RendererSender sender)
        : base(node, true) { this.sender = sender; }

    public Renderer GetRenderer() {
        if (sender == null) {
            return null;
        }
        return sender();
    }
}
