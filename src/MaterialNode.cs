/*
 * Graph node that holds a Material and offers it through the "mat" output hook. The material is
 * not serialized. When the field is empty, it is fetched lazily from the tree by node ID.
 */
using System;
using UnityEngine;

public class MaterialNode : AssetNode {
    [Newtonsoft.Json.JsonIgnore]
    private UnityEngine.Material materialAsset;

    public MaterialNode() { }

    public MaterialNode(BehaviorTreeBase tree, Rect rect, Material material)
        : base(rect) {
        this.tree = tree;
        materialAsset = material;
        // The material must not be null, because its name becomes the node name.
        nodeName = material.name;
    }

    [Newtonsoft.Json.JsonIgnore]
    public Material MaterialAsset {
        get {
            if (materialAsset == null && tree != null) {
                // A found material is cached. If the lookup fails, an error is logged and null is
                // returned.
                materialAsset = (UnityEngine.Material)tree.GetObjectFromNodeID(GetNodeID());
                if (materialAsset == null) {
                    Debug.LogError("Couldn't find object with NodeID " + GetNodeID());
                }
            }
            return materialAsset;
        }
        set {
            materialAsset = value;
        }
    }

    /// <summary>
    /// Takes the hook argument, matching the delegate shape that MaterialOutHook is given.
    /// </summary>
    private Material GetMaterial(NodeHookBase hook) {
        return MaterialAsset;
    }

    protected override void SetupHooks() {
        base.SetupHooks();

        outputs.Add("mat", new MaterialOutHook(this, GetMaterial));

    }

    public override UnityEngine.Object GetAssetReference() {
        return MaterialAsset;
    }
}
