/*
 * Graph node that holds an AudioClip and offers it through the "aud" output hook. The clip is not
 * serialized. When the field is missing, the clip is looked up lazily from the tree by node ID.
 */
using System;
using UnityEngine;

public class AudioClipNode : AssetNode {
    [Newtonsoft.Json.JsonIgnore]
    private AudioClip audioClipAsset;

    public AudioClipNode() { }

    public AudioClipNode(BehaviorTreeBase tree, Rect rect, AudioClip audioClip)
        : base(rect) {
        this.tree = tree;
        audioClipAsset = audioClip;
        // The clip must not be null, because its name becomes the node name.
        nodeName = audioClip.name;
    }

    [Newtonsoft.Json.JsonIgnore]
    public AudioClip AudioClipAsset {
        get {
            // A clip that is found is cached in the field. A failed lookup logs an error and
            // returns null.
            if (audioClipAsset == null && tree != null) {
                audioClipAsset = (AudioClip)tree.GetObjectFromNodeID(GetNodeID());
                if (audioClipAsset == null) {
                    Debug.LogError("Couldn't find object with NodeID " + GetNodeID());
                }
            }
            return audioClipAsset;
        }
        set {
            audioClipAsset = value;
        }
    }

    private AudioClip GetAudioClip() {
        return AudioClipAsset;
    }

    protected override void SetupHooks() {
        base.SetupHooks();
        outputs.Add("aud", new AudioClipOutHook(this, GetAudioClip));
    }

    public override UnityEngine.Object GetAssetReference() {
        return audioClipAsset;
    }
}
