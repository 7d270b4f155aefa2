using UnityEngine;

/// <summary>
/// The AnimationClip Input Hook class. Note no AnimationClip is actually being stored at this time.
/// </summary>
public class AnimationClipInHook : NodeHook<AnimationClipOutHook> { 
    public AnimationClipInHook(BehaviorTreeNode node) : base(node, false) { }

    public AnimationClip GetAnimationClip() {
        // Throws when unlinked, since Hook is used without a null check.
        return Hook.GetAnimationClip();
    }
}
