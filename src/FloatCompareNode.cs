/*
 * Compares two float inputs when react fires and fires the "=", ">" or "<" trigger that matches.
 * CheckRequirements starts with all three outputs required. Once any one of them is linked, it
 * relaxes the other two to enabled, so at least one output must be connected. React returns with a
 * warning, firing nothing, when either value hook is unlinked.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatCompareNode : BehaviorNode, iReactorNode
{
    public FloatCompareNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();

        //Remove objects in hook because this node for now only compares values
        inputs.Remove("object");

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add("firstValue", new FloatInHook(this));
        // The key is spelled "SecondValue", and CheckRequirements and React must use exactly the
        // same key.
        inputs.Add("SecondValue", new FloatInHook(this));
        outputs.Add("=", new TriggerHook(this));
        outputs.Add(">", new TriggerHook(this));
        outputs.Add("<", new TriggerHook(this));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        inputs["firstValue"].hookState = HookState.Required;
        inputs["SecondValue"].hookState = HookState.Required;
        outputs["="].hookState = HookState.Required;
        outputs[">"].hookState = HookState.Required;
        outputs["<"].hookState = HookState.Required;

        // Example: if only ">" is linked, this block is skipped, the next block leaves "=" and "<"
        // enabled, and ">" stays required, so one link satisfies the node.
        if (outputs["="].GetHook() != null) {
            outputs[">"].hookState = HookState.Enabled;
            outputs["<"].hookState = HookState.Enabled;
        }

        if (outputs[">"].GetHook() != null) {
            outputs["="].hookState = HookState.Enabled;
            outputs["<"].hookState = HookState.Enabled;
        }

        if (outputs["<"].GetHook() != null) {
            outputs["="].hookState = HookState.Enabled;
            outputs[">"].hookState = HookState.Enabled;
        }

        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        float lhs = 0;
        float rhs = 0;
        if (inputs["firstValue"].GetHook() != null) {
            lhs = (inputs["firstValue"] as FloatInHook).GetValue();
        }
        else {
            // The second value is not read when the first is missing, so only the first missing
            // operand is reported.
            Debug.LogWarning("You need to set first value!");
            return;
        }
        if (inputs["SecondValue"].GetHook() != null) {
            rhs = (inputs["SecondValue"] as FloatInHook).GetValue();
        }
        else {
            Debug.LogWarning("You need to set second value!");
            return;
        }

        // Uses exact float equality. If either value is NaN, none of the three tests holds and no
        // trigger fires.
        if (lhs == rhs) {
            (outputs["="] as TriggerHook).Fire();
        }
        if (lhs > rhs) {
            (outputs[">"] as TriggerHook).Fire();
        }
        if (lhs < rhs) {
            (outputs["<"] as TriggerHook).Fire();
        }
    }
}
