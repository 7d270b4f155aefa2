/*
 * Compares two integer inputs when react fires and fires the "=", ">" or "<" trigger that matches.
 * CheckRequirements marks every hook as required, then relaxes the other two outputs to enabled
 * once any single output is linked. React returns with a warning when either operand hook is
 * unlinked.
 */
using UnityEngine;

public class IntCompareNode : BehaviorNode, iReactorNode
{
    /// <summary>
    /// The operand keys are kept as constants so that SetupHooks, CheckRequirements and React all
    /// use the same strings.
    /// </summary>
    private const string LHS_INT_NAME = "firstIntValue";
    private const string RHS_INT_NAME = "secondIntValue";

    public IntCompareNode() : base() { }
    protected override void SetupHooks() {
        base.SetupHooks();

        //Remove objects in hook because this node for now only compares values
        inputs.Remove("object");

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        inputs.Add(LHS_INT_NAME, new IntInHook(this));
        inputs.Add(RHS_INT_NAME, new IntInHook(this));
        outputs.Add("=", new TriggerHook(this));
        outputs.Add(">", new TriggerHook(this));
        outputs.Add("<", new TriggerHook(this));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        inputs[LHS_INT_NAME].hookState = HookState.Required;
        inputs[RHS_INT_NAME].hookState = HookState.Required;
        outputs["="].hookState = HookState.Required;
        outputs[">"].hookState = HookState.Required;
        outputs["<"].hookState = HookState.Required;

        // Example: linking only "=" leaves ">" and "<" enabled and "=" required, so a node with
        // one connected output validates.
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
        int lhs = 0;
        int rhs = 0;
        if (inputs[LHS_INT_NAME].GetHook() != null) {
            lhs = (inputs[LHS_INT_NAME] as IntInHook).GetValue();
        }
        else {
            // Returns before the second operand is checked, so only the first missing operand is
            // reported.
            Debug.LogWarning("You need to set first value!");
            return;
        }
        if (inputs[RHS_INT_NAME].GetHook() != null) {
            rhs = (inputs[RHS_INT_NAME] as IntInHook).GetValue();
        }
        else {
            Debug.LogWarning("You need to set second value!");
            return;
        }

        // Integer comparison is exact, so exactly one of the three triggers fires per reaction.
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
