using UnityEngine;

/// <summary>
/// The TextAsset Input Hook class. TextAsset is not actually stored in this class.
/// </summary>
public class TextAssetInHook : NodeHook<TextAssetOutHook> {

    public TextAssetInHook(BehaviorTreeNode node) : base(node, false) { }

    public TextAsset GetTextAsset() {
        // Throws when unlinked, since Hook is used without a null check.
        return Hook.GetTextAsset();
    }
}
