using UnityEngine;

/// <summary>
/// The AudioClip Input Hook class. Note no AudioClip is actually being stored at this time.
/// </summary>
public class AudioClipInHook : NodeHook<AudioClipOutHook> { 
    public AudioClipInHook(BehaviorTreeNode node) : base(node, false) { }

    public AudioClip GetAudioClip() {
        // Throws when unlinked, since Hook is used without a null check.
        return Hook.GetAudioClip();
    }
}
