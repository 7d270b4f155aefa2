/*
 * Destroys the node's target object when react fires. It refuses, with a logged error, when a
 * behavior tree on that object has a node with this node's ID whose target is the same object.
 */
using UnityEngine;

public class DestroyObjectReactorNode : BehaviorNode, iReactorNode
{
    private const string ERROR_STRING = "Destroying parent object of behavior tree, ignoring!";

    public DestroyObjectReactorNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add("object", new ObjectInHook(this, false));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        inputs["object"].hookState = HookState.Required;
        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        // Both a linked object hook and a resolved Object are needed; otherwise the reaction does
        // nothing and logs nothing.
        if (inputs["object"].GetHook() != null && Object != null) {
            if (Object.GetComponent<BehaviorTreeBase>() != null) {
                BehaviorTreeBase tree = Object.GetComponent<BehaviorTreeBase>();
                if (tree.data.FindNode(nodeID) is BehaviorNode && (tree.data.FindNode(nodeID) as BehaviorNode).Object == Object) {
                    Debug.LogError(ERROR_STRING);
                    return;
                }
            }
            // Unity carries out the destruction after the current update rather than at this call.
            UnityEngine.Object.Destroy(Object);
        }
    }
}
