/*
 * On react, makes the object from the "object" input a child of the object from the "parentObject"
 * input. A warning is logged instead when either hook is unlinked.
 */
using UnityEngine;

public class ReparentObjectNode : BehaviorNode, iReactorNode
{
    /// <summary>
    /// Shared key for the parent input, used by SetupHooks, CheckRequirements and React.
    /// </summary>
    private const string PARENT_OBJECT = "parentObject";
    private const string OBJECT_INPUT_WARNING = "Input objects not set properly";

    public ReparentObjectNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add("object", new ObjectInHook(this, false));
        inputs.Add(PARENT_OBJECT, new ObjectInHook(this, false));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        inputs["object"].hookState = HookState.Required;
        inputs[PARENT_OBJECT].hookState = HookState.Required;
        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        // Only the links are tested here; the objects are resolved afterwards.
        if (inputs["object"].GetHook() != null && inputs[PARENT_OBJECT].GetHook() != null) {
            GameObject obj = (inputs["object"] as ObjectInHook).GetObject();
            GameObject parentObj = (inputs[PARENT_OBJECT] as ObjectInHook).GetObject();
            // Assigning transform.parent keeps the child's world position, rotation and scale, and
            // Unity recalculates its local values to match.
            obj.transform.parent = parentObj.transform;
        }
        else {
            Debug.LogWarning(OBJECT_INPUT_WARNING);
        }
    }
}
