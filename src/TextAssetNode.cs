/*
 * Graph node that holds a TextAsset and offers it through the "text" output. The asset is not
 * serialized. When the field is empty, it is looked up lazily from the tree by node ID.
 */
using System;
using UnityEngine;

public class TextAssetNode : AssetNode {
    [Newtonsoft.Json.JsonIgnore]
    private TextAsset textAssetAsset;

    public TextAssetNode() { }

    public TextAssetNode(BehaviorTreeBase tree, Rect rect, TextAsset textAsset)
        : base(rect) {
        this.tree = tree;
        textAssetAsset = textAsset;
        // The asset must not be null, because its name becomes the node name.
        nodeName = textAsset.name;
    }

    [Newtonsoft.Json.JsonIgnore]
    public TextAsset TextAssetAsset {
        get {
            if (textAssetAsset == null && tree != null) {
                // A found asset is cached. If the lookup fails, an error is logged and null is
                // returned.
                textAssetAsset = (UnityEngine.TextAsset)tree.GetObjectFromNodeID(GetNodeID());
                if (textAssetAsset == null) {
                    Debug.LogError("Couldn't find object with NodeID " + GetNodeID());
                }
            }
            return textAssetAsset;
        }
        set {
            textAssetAsset = value;
        }
    }

    private TextAsset GetTextAsset() {
        return TextAssetAsset;
    }

    protected override void SetupHooks() {
        base.SetupHooks();

        outputs.Add("text", new TextAssetOutHook(this, GetTextAsset));
    }


    public override UnityEngine.Object GetAssetReference() {
        return TextAssetAsset;
    }
}
