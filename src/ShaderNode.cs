/*
 * Graph node that holds a Shader and offers it through the "Shader" output. The shader is not
 * serialized. When the field is empty, it is fetched lazily from the tree by node ID.
 */
using System;
using UnityEngine;

public class ShaderNode : AssetNode {
    [Newtonsoft.Json.JsonIgnore]
    private UnityEngine.Shader shaderAsset;

    public ShaderNode() { }

    public ShaderNode(BehaviorTreeBase tree, Rect rect, Shader shader)
        : base(rect) {
        this.tree = tree;
        shaderAsset = shader;
        // The shader must not be null, because its name becomes the node name.
        nodeName = shader.name;
    }

    [Newtonsoft.Json.JsonIgnore]
    public Shader ShaderAsset {
        get {
            if (shaderAsset == null && tree != null) {
                // A found shader is cached. If the lookup fails, an error is logged and null is
                // returned.
                shaderAsset = (UnityEngine.Shader)tree.GetObjectFromNodeID(GetNodeID());
                if (shaderAsset == null) {
                    Debug.LogError("Couldn't find object with NodeID " + GetNodeID());
                }
            }
            return shaderAsset;
        }
        set {
            shaderAsset = value;
        }
    }

    /// <summary>
    /// Takes the hook argument, matching the delegate shape that ShaderOutHook is given.
    /// </summary>
    private Shader GetShader(NodeHookBase hook) {
        return ShaderAsset;
    }

    protected override void SetupHooks() {
        base.SetupHooks();

        outputs.Add("Shader", new ShaderOutHook(this, GetShader));

    }

    public override UnityEngine.Object GetAssetReference() {
        return ShaderAsset;
    }
}
