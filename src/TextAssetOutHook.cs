/*
 * Returns a TextAsset produced on demand by the sender delegate given at construction, or null
 * when no sender was given.
 */
using UnityEngine;

/// <summary>
/// The TextAsset Output Hook class.
/// </summary>
public class TextAssetOutHook : NodeHook<TextAssetInHook> {
    TextAssetSender sender;
    public TextAssetOutHook(BehaviorTreeNode node, TextAssetSender sender) : base(node, true) {
        this.sender = sender;
    }

    public TextAsset GetTextAsset() {
        if(sender == null) {
            return null;
        }

        return sender();
    }
}
