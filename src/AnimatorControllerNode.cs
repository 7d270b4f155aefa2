/*
 * Graph node that holds a RuntimeAnimatorController and turns a dictionary of parameter names and
 * values into typed input hooks. A value arriving on any of those inputs is written back into the
 * dictionary. It is also recorded in one shared transfer object, which is pushed through the
 * "amtrD" output when that output has a link. Init has to run after loading, so that the inputs
 * exist and the transfer object points at the controller. Of this node's own fields, only the
 * dictionary lacks JsonIgnore.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AnimatorControllerNode : AssetNode {
    [Newtonsoft.Json.JsonIgnore]
    private RuntimeAnimatorController animatorControllerAsset;
    [Newtonsoft.Json.JsonIgnore]
    private AnimatorControllerTransferData animatorControllerTransData;
    /// <summary>
    /// Its key set decides which inputs CreateHooksFromDictionary builds. Its values are the
    /// parameters' current values.
    /// </summary>
    private Dictionary<string, System.Object> animatorControllerParameters = new Dictionary<string, System.Object>();

    /// <summary>
    /// One mutable record reused for every change: the controller, plus the name and value of the
    /// parameter set last.
    /// </summary>
    public class AnimatorControllerTransferData {
        public RuntimeAnimatorController amtrControllerAsset;
        public string parameterName;
        public System.Object parameterValue;

        public AnimatorControllerTransferData() { }
    }

    public AnimatorControllerNode() { }

    public AnimatorControllerNode(BehaviorTreeBase tree, Rect rect, RuntimeAnimatorController animatorController)
        : base(rect) {
        this.tree = tree;
        animatorControllerAsset = animatorController;
        nodeName = animatorController.name;

        animatorControllerTransData = new AnimatorControllerTransferData();

        animatorControllerTransData.amtrControllerAsset = AnimatorControllerAsset;

        CreateHooks();
        // The dictionary is still empty on a newly built node, so no inputs are added here.
        CreateHooksFromDictionary();
    }

    [Newtonsoft.Json.JsonIgnore]
    public RuntimeAnimatorController AnimatorControllerAsset {
        get {
            if (animatorControllerAsset == null && tree != null) {
                animatorControllerAsset = (RuntimeAnimatorController)tree.GetObjectFromNodeID(GetNodeID());
                if (animatorControllerAsset == null) {
                    Debug.LogError(string.Format("Couldn't find object with NodeID {0}", GetNodeID()));
                }
            }
            return animatorControllerAsset;
        }
        set {
            animatorControllerAsset = value;
        }
    }

    public override void Init(BehaviorTreeBase tree) {
        base.Init(tree);
        // Runs after base.Init, so every key of the dictionary as it stands then becomes an input
        // hook.
        CreateHooks();
        CreateHooksFromDictionary();
        // A new transfer object replaces the old one, so a reference taken from GetData before
        // Init no longer sees updates.
        animatorControllerTransData = new AnimatorControllerTransferData();
        animatorControllerTransData.amtrControllerAsset = AnimatorControllerAsset;
    }

    private RuntimeAnimatorController GetAnimatorController() {
        return AnimatorControllerAsset;
    }

    private Dictionary<string, System.Object> GetAnimatorControllerValue() {
        return animatorControllerParameters;
    }

    protected override void SetupHooks() {
        base.SetupHooks();
        outputs.Add("amtrD", new AnimatorControllerDataOutHook(this, GetData));
    }

    private void CreateHooks() {

    }

    private void CreateHooksFromDictionary() {
        if (animatorControllerParameters != null && animatorControllerParameters.Count > 0) {
            foreach (KeyValuePair<string, System.Object> amtrPair in animatorControllerParameters) {
                // long and double are accepted next to int and float, so numbers held as wider
                // types still get an input. For example, a value 1.5 stored as a double gets a
                // FloatInHook.
                if (amtrPair.Value is bool) {
                    // The input is registered under the parameter name, and the setters look the
                    // parameter up by the hook's Name.
                    inputs.Add(amtrPair.Key, new BoolInHook(this, SetBool));

                } else if (amtrPair.Value is int || amtrPair.Value is long) {
                    inputs.Add(amtrPair.Key, new IntInHook(this, SetInt));
                } else if (amtrPair.Value is float || amtrPair.Value is double) {
                    inputs.Add(amtrPair.Key, new FloatInHook(this, SetFloat));
                } else {
                    // Any other value type, such as a string, gets no input, only an error log.
                    Debug.LogError(string.Format("{0} has a unknown type: {1}", amtrPair.Key, amtrPair.Value.GetType()));
                }
            }
        }
    }

    /// <summary>
    /// Returns the same shared instance on every call, so holders see the latest parameter name and
    /// value in place.
    /// </summary>
    public AnimatorControllerTransferData GetData(NodeHookBase hook) {
        return animatorControllerTransData;
    }

    public void SetBool(bool boolValue, NodeHookBase hook) {
        // Names not in the dictionary are only logged, so an input can change only a parameter
        // that is already a key.
        if (animatorControllerParameters.ContainsKey(hook.Name)) {
            animatorControllerTransData.parameterName = hook.Name;
            // Stores the new value in the dictionary and in the transfer record in one step. For
            // example, SetBool(true) on "Jump" leaves parameterName "Jump" and parameterValue
            // true.
            animatorControllerTransData.parameterValue = (animatorControllerParameters[hook.Name] = boolValue);

            // Pushes only when the output has at least one link. What is pushed is the shared
            // transfer record itself.
            if (outputs["amtrD"].GetHook() != null) {
                (outputs["amtrD"] as AnimatorControllerDataOutHook).SetValue(animatorControllerTransData);
            }
        } else {
            Debug.LogError(string.Format("The dictionary does not contain key: {0}", hook.Name));
        }
    }
    public void SetInt(int intValue, NodeHookBase hook) {
        if (animatorControllerParameters.ContainsKey(hook.Name)) {
            animatorControllerTransData.parameterName = hook.Name;
            // Same flow as SetBool. The int is boxed, so parameterValue then holds an int.
            animatorControllerTransData.parameterValue = (animatorControllerParameters[hook.Name] = intValue);

            if (outputs["amtrD"].GetHook() != null) {
                (outputs["amtrD"] as AnimatorControllerDataOutHook).SetValue(animatorControllerTransData);
            }
        } else {
            Debug.LogError(string.Format("The dictionary does not contain key: {0}", hook.Name));
        }
    }
    public void SetFloat(float floatValue, NodeHookBase hook) {
        if (animatorControllerParameters.ContainsKey(hook.Name)) {
            animatorControllerTransData.parameterName = hook.Name;
            // Same flow for floats, so a parameter loaded as a double holds a float after its
            // first update.
            animatorControllerTransData.parameterValue = (animatorControllerParameters[hook.Name] = floatValue);

            if (outputs["amtrD"].GetHook() != null) {
                (outputs["amtrD"] as AnimatorControllerDataOutHook).SetValue(animatorControllerTransData);
            }
        } else {
            Debug.LogError(string.Format("The dictionary does not contain key: {0}", hook.Name));
        }
    }

    public override UnityEngine.Object GetAssetReference() {
        return AnimatorControllerAsset;
    }

}
