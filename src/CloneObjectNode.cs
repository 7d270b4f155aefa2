/*
 * Clones a GameObject under a parent each time the node's react input fires. Each clone is named
 * from a prefix string plus a running counter and placed at an optional local position. SetupHooks
 * registers the inputs, and CheckRequirements marks all of them as required except the position.
 * React reads the hooks in turn and logs an error, creating nothing, when a hook is missing or its
 * value is empty.
 */
using Newtonsoft.Json;
using UnityEngine;

public class CloneObjectNode : BehaviorNode, iReactorNode
{
    [JsonIgnore]
    private const string OBJECT_INPUT_ERROR = "Object inputs not hooked properly";
    [JsonIgnore]
    private const string OBJECTS_PREFIX_ERROR = "Either the GameObjects or the prefix string is null";
    [JsonIgnore]
    private int numberOfClones = 0;

    public CloneObjectNode() : base() {

    }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add("object", new ObjectInHook(this, false));
        inputs.Add("parent", new ObjectInHook(this, false));
        inputs.Add("prefix", new StringInHook(this));
        inputs.Add("vector3", new Vector3InHook(this));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        inputs["object"].hookState = HookState.Required;
        inputs["parent"].hookState = HookState.Required;
        inputs["prefix"].hookState = HookState.Required;
        inputs["vector3"].hookState = HookState.Enabled;
        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        ObjectInHook parentObj = inputs["parent"] as ObjectInHook;
        ObjectInHook obj = inputs["object"] as ObjectInHook;
        StringInHook prefix = inputs["prefix"] as StringInHook;

        if (parentObj != null && obj != null && prefix != null) {
            GameObject parent = parentObj.GetObject();
            GameObject prefab = obj.GetObject();
            string name = prefix.GetValue();

            // Falls back to the parent's origin when no vector3 hook is present.
            Vector3 localPos = Vector3.zero;
            Vector3InHook vec3 = inputs["vector3"] as Vector3InHook;

            if (vec3 != null) {
                localPos = vec3.GetValue();
            }

            if (parent != null && prefab != null && !string.IsNullOrEmpty(name)) {
                // Example: with prefix "Tree" and two earlier clones, the counter is 2 and the new
                // object is named "Tree2" before the counter moves to 3.
                GameObject newG = (UnityEngine.Object.Instantiate(prefab) as GameObject);
                newG.transform.parent = parent.transform;
                newG.transform.localPosition = localPos;
                newG.name = string.Format("{0}{1}", name, numberOfClones++);
            }
            else {
                Debug.LogError(OBJECTS_PREFIX_ERROR);
            }
        }
        else {
            Debug.LogError(OBJECT_INPUT_ERROR);
        }
    }
}
