/*
 * On react, activates every object from the enable input, then deactivates every object from the
 * disable input.
 */
using UnityEngine;

public class EnableDisableObjectNode : BehaviorNode, iReactorNode
{

    public EnableDisableObjectNode() : base() {

    }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add("enable", new ObjectInHook(this));
        inputs.Add("disable", new ObjectInHook(this));
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        foreach (GameObject g in (inputs["enable"] as ObjectInHook).GetObjects()) {
            g.SetActive(true);
        }
        // This loop runs after enabling, so an object listed in both inputs ends up inactive.
        foreach (GameObject g in (inputs["disable"] as ObjectInHook).GetObjects()) {
            g.SetActive(false);
        }
    }
}
