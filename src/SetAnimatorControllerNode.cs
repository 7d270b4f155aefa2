/*
 * On react, replaces the Animator's controller on the node's target object with the
 * RuntimeAnimatorController carried by the "amtrD" input. An error is logged instead when the
 * object lacks an Animator or the input carries no controller.
 */
using Newtonsoft.Json;
using UnityEngine;

public class SetAnimatorControllerNode : BehaviorNode, iReactorNode
{
    public SetAnimatorControllerNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();

        AddObjectInHook();
        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add("amtrD", new AnimatorControllerDataInHook(this));
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        // GetComponent looks only at Object itself, so an Animator on a child is not found.
        Animator anim = Object.GetComponent<Animator>();
        if (anim != null) {
            RuntimeAnimatorController controller = (inputs["amtrD"] as AnimatorControllerDataInHook).GetValue().amtrControllerAsset;
            if (controller != null) {
                // The Animator runs the new controller from this point on.
                anim.runtimeAnimatorController = controller;
            } else {
                Debug.LogError("The AnimatorControllerData hook does not have a proper RuntimeAnimatorController type.");
            }           
        } else {
            Debug.LogError("The object " + Object.name + " does not have an Animator component.");
        }
    }
}
