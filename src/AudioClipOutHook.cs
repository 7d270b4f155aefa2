/*
 * Returns an AudioClip produced on demand by the sender delegate given at construction, or null
 * when no sender was given.
 */
using UnityEngine;

/// <summary>
/// The AudioClip Output Hook class.
/// </summary>
public class AudioClipOutHook : NodeHook<AudioClipInHook> {
    private AudioClipSender sender;
    public AudioClipOutHook(BehaviorTreeNode node, AudioClipSender sender) : base(node, true) {
        this.sender = sender;
    }

    public AudioClip GetAudioClip() {
        if(sender == null) {
            return null;
        }

        return sender();
    }
}
