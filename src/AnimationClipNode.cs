/*
 * Graph node that holds an AnimationClip and offers it through a "Clip" output hook. The clip is
 * not written to JSON. When the field is empty, the clip is looked up from the tree by this node's
 * ID.
 */
using System;
using UnityEngine;

public class AnimationClipNode : AssetNode {
    [Newtonsoft.Json.JsonIgnore]
    private AnimationClip animationClipAsset;

    public AnimationClipNode() { }

    public AnimationClipNode(BehaviorTreeBase tree, Rect rect, AnimationClip animClip)
        : base(rect) {
        this.tree = tree;
        animationClipAsset = animClip;
        // The clip must not be null, because its name becomes the node name.
        nodeName = animClip.name;
    }

    [Newtonsoft.Json.JsonIgnore]
    public AnimationClip AnimationClipAsset {
        get {
            // Unity's overloaded null check also treats a destroyed clip as missing. A clip that
            // is found stays cached in the field.
            if (animationClipAsset == null && tree != null) {
                animationClipAsset = (AnimationClip)tree.GetObjectFromNodeID(GetNodeID());
                if (animationClipAsset == null) {
                    Debug.LogError("Couldn't find object with NodeID " + GetNodeID());
                }
            }
            return animationClipAsset;
        }
        set {
            animationClipAsset = value;
        }
    }

    private AnimationClip GetAnimationClip() {
        return AnimationClipAsset;
    }

    protected override void SetupHooks() {
        base.SetupHooks();
        outputs.Add("Clip", new AnimationClipOutHook(this, GetAnimationClip));
    }

    public override UnityEngine.Object GetAssetReference() {
        return AnimationClipAsset;
    }
}
