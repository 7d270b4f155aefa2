/*
 * Returns an AnimationClip produced on demand by the sender delegate given at construction, or
 * null when no sender was given.
 */
using UnityEngine;

/// <summary>
/// The AnimationClip Output Hook class.
/// </summary>
public class AnimationClipOutHook : NodeHook<AnimationClipInHook> {
    private AnimationClipSender sender;
    public AnimationClipOutHook(BehaviorTreeNode node, AnimationClipSender sender) : base(node, true) {
        this.sender = sender;
    }

    public AnimationClip GetAnimationClip() {
        if(sender == null) {
            return null;
        }

        return sender();
    }
}
