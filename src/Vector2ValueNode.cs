/*
 * Holds one Vector2 that graph hooks can set whole or per axis, and read back whole, per axis or
 * as text. SetupHooks registers three inputs and four outputs that share the single value field.
 * CheckRequirements decides their states from which hooks are linked. Unlike the color nodes, the
 * axis setters store any float without clamping.
 */
using UnityEngine;

public class Vector2ValueNode : BehaviorNode, iValueNode
{
    /// <summary>
    /// Defaults to (1, 1), not zero, so an unlinked node supplies a unit vector on both axes.
    /// </summary>
    public Vector2 value = new Vector2(1, 1);

    public Vector2ValueNode()
    {
    }


    protected override void SetupHooks()
    {
        base.SetupHooks();

        inputs.Add("vector2", new Vector2InHook(this, SetVector2));
        inputs.Add("X", new FloatInHook(this, (float x, NodeHookBase hook) => { SetX(x, hook); }));
        inputs.Add("Y", new FloatInHook(this, (float y, NodeHookBase hook) => { SetY(y, hook); }));

        outputs.Add("vector2", new Vector2OutHook(this, GetVector2));
        outputs.Add("X", new FloatOutHook(this, GetX));
        outputs.Add("Y", new FloatOutHook(this, GetY));

        outputs.Add("string", new StringOutHook(this, GetString));
    }

    /// <summary>
    /// Inputs start Enabled and outputs start Required, and the blocks below override that in
    /// order.
    /// </summary>
    public override void CheckRequirements()
    {
        inputs["vector2"].hookState = HookState.Enabled;
        inputs["X"].hookState = HookState.Enabled;
        inputs["Y"].hookState = HookState.Enabled;

        outputs["vector2"].hookState = HookState.Required;
        outputs["X"].hookState = HookState.Required;
        outputs["Y"].hookState = HookState.Required;
        outputs["string"].hookState = HookState.Required;

        if (inputs["vector2"].GetHook() != null)
        {
            inputs["X"].hookState = HookState.Disabled;
            inputs["Y"].hookState = HookState.Disabled;
        }
        // Evaluated after the vector2 check, so a linked axis wins: the whole-vector input is
        // disabled and both axes become required, even if only one is linked.
        if (inputs["X"].GetHook() != null || inputs["Y"].GetHook() != null)
        {
            inputs["vector2"].hookState = HookState.Disabled;
            inputs["X"].hookState = HookState.Required;
            inputs["Y"].hookState = HookState.Required;
        }
        // Any one linked output relaxes every output to Enabled.
        if (outputs["vector2"].GetHook() != null || outputs["X"].GetHook() != null || outputs["Y"].GetHook() != null || outputs["string"].GetHook() != null)
        {
            outputs["vector2"].hookState = HookState.Enabled;
            outputs["X"].hookState = HookState.Enabled;
            outputs["Y"].hookState = HookState.Enabled;
            outputs["string"].hookState = HookState.Enabled;
        }

        base.CheckRequirements();
    }

    public Vector2 GetVector2(NodeHookBase hook)
    {
        return value;
    }

    public float GetX(NodeHookBase hook)
    {
        return value.x;
    }

    public float GetY(NodeHookBase hook)
    {
        return value.y;
    }

    void SetVector2(Vector2 vector, NodeHookBase hook)
    {
        value = vector;
    }

    /// <summary>
    /// Stores the float exactly as given, with no range check, and leaves the other axis unchanged.
    /// </summary>
    void SetX(float x, NodeHookBase hook)
    {
        value.x = x;
    }

    void SetY(float y, NodeHookBase hook)
    {
        value.y = y;
    }

    public string GetString(NodeHookBase hook)
    {
        // Uses Vector2's own ToString, so the text follows Unity's vector formatting.
        return GetVector2(hook).ToString();
    }
}
