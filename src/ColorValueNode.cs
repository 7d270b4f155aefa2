/*
 * Holds one floating-point Color that graph hooks can set whole or per channel, and read back
 * whole, per channel or as text. SetupHooks registers five inputs and six outputs, all of which
 * read or write the single value field. CheckRequirements assigns hook states from which hooks are
 * currently linked. Channel inputs are clamped to the 0..1 range before storing, with no rounding.
 */
using UnityEngine;

public class ColorValueNode : BehaviorNode, iValueNode
{
    /// <summary>
    /// Defaults to opaque black, with rgb at 0 and alpha at 1, unlike the Color32 node's
    /// transparent default.
    /// </summary>
    public Color value = Color.black;

	public ColorValueNode()
	{
	}


    protected override void SetupHooks()
    {
        base.SetupHooks();

        inputs.Add("color", new ColorInHook(this, SetColor));
        inputs.Add("r", new FloatInHook(this, (float r, NodeHookBase hook) => { SetR(r, hook); }));
        inputs.Add("g", new FloatInHook(this, (float g, NodeHookBase hook) => { SetG(g, hook); }));
        inputs.Add("b", new FloatInHook(this, (float b, NodeHookBase hook) => { SetB(b, hook); }));
        inputs.Add("a", new FloatInHook(this, (float a, NodeHookBase hook) => { SetA(a, hook); }));

        outputs.Add("color", new ColorOutHook(this, GetColor));
        outputs.Add("r", new FloatOutHook(this, GetR));
        outputs.Add("g", new FloatOutHook(this, GetG));
        outputs.Add("b", new FloatOutHook(this, GetB));
        outputs.Add("a", new FloatOutHook(this, GetA));

        outputs.Add("string", new StringOutHook(this, GetString));
    }

    /// <summary>
    /// Every input starts Enabled and every output starts Required, and the following blocks
    /// override that baseline in order.
    /// </summary>
    public override void CheckRequirements()
    {
        inputs["color"].hookState = HookState.Enabled;
        inputs["r"].hookState = HookState.Enabled;
        inputs["g"].hookState = HookState.Enabled;
        inputs["b"].hookState = HookState.Enabled;
        inputs["a"].hookState = HookState.Enabled;

        outputs["color"].hookState = HookState.Required;
        outputs["r"].hookState = HookState.Required;
        outputs["g"].hookState = HookState.Required;
        outputs["b"].hookState = HookState.Required;
        outputs["a"].hookState = HookState.Required;
        outputs["string"].hookState = HookState.Required;

        // Linking the whole color input shuts off the per-channel inputs, so the two sources
        // cannot both write the value.
        if (inputs["color"].GetHook() != null)
        {
            inputs["r"].hookState = HookState.Disabled;
            inputs["g"].hookState = HookState.Disabled;
            inputs["b"].hookState = HookState.Disabled;
            inputs["a"].hookState = HookState.Disabled;
        }
        // Checked after the color block, so a linked channel takes priority: color is disabled and
        // all four channels become required, even those not yet linked.
        if (inputs["r"].GetHook() != null || inputs["g"].GetHook() != null || inputs["b"].GetHook() != null || inputs["a"].GetHook() != null)
        {
            inputs["color"].hookState = HookState.Disabled;
            inputs["r"].hookState = HookState.Required;
            inputs["g"].hookState = HookState.Required;
            inputs["b"].hookState = HookState.Required;
            inputs["a"].hookState = HookState.Required;
        }
        // A single linked output of any kind is enough to make every output merely Enabled instead
        // of Required.
        if (outputs["color"].GetHook() != null || outputs["r"].GetHook() != null || outputs["g"].GetHook() != null || outputs["b"].GetHook() != null || outputs["a"].GetHook() != null || outputs["string"].GetHook() != null)
        {
            outputs["color"].hookState = HookState.Enabled;
            outputs["r"].hookState = HookState.Enabled;
            outputs["g"].hookState = HookState.Enabled;
            outputs["b"].hookState = HookState.Enabled;
            outputs["a"].hookState = HookState.Enabled;
            outputs["string"].hookState = HookState.Enabled;
        }
        
        base.CheckRequirements();
    }

    public Color GetColor(NodeHookBase hook)
    {
        return value;
    }

    /// <summary>
    /// Returns the stored float channel directly, normally within 0..1 because the setters clamp
    /// it, though SetColor stores whatever it receives unchecked.
    /// </summary>
    public float GetR(NodeHookBase hook)
    {
        return value.r;
    }
    public float GetG(NodeHookBase hook)
    {
        return value.g;
    }
    public float GetB(NodeHookBase hook)
    {
        return value.b;
    }
    public float GetA(NodeHookBase hook)
    {
        return value.a;
    }

    void SetColor(Color color, NodeHookBase hook)
    {
        value = color;
    }

    /// <summary>
    /// Clamps to 0..1 and warns when out of range, keeping fractions: 0.25 stays 0.25, 1.5 becomes
    /// 1 and -0.2 becomes 0.
    /// </summary>
    void SetR(float r, NodeHookBase hook)
    {
        if (r < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.r = 0;
        }
        else if (r > 1)
        {
            Debug.LogWarning("This value can not be larger than 1, it will be set to 1!");
            value.r = 1;
        }
        else
        {
            value.r = r;
        }
    }


    /// <summary>
    /// Same clamp as SetR, applied to green.
    /// </summary>
    void SetG(float g, NodeHookBase hook)
    {
        if (g < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.g = 0;
        }
        else if (g > 1)
        {
            Debug.LogWarning("This value can not be larger than 1, it will be set to 1!");
            value.g = 1;
        }
        else
        {
            value.g = g;
        }
    }

    /// <summary>
    /// Same clamp as SetR, applied to blue.
    /// </summary>
    void SetB(float b, NodeHookBase hook)
    {
        if (b < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.b = 0;
        }
        else if (b > 1)
        {
            Debug.LogWarning("This value can not be larger than 1, it will be set to 1!");
            value.b = 1;
        }
        else
        {
            value.b = b;
        }
    }

    /// <summary>
    /// Same clamp as SetR, applied to alpha.
    /// </summary>
    void SetA(float a, NodeHookBase hook)
    {
        if (a < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.a = 0;
        }
        else if (a > 1)
        {
            Debug.LogWarning("This value can not be larger than 1, it will be set to 1!");
            value.a = 1;
        }
        else
        {
            value.a = a;
        }
    }

    /// <summary>
    /// Uses Color's own ToString, so the text follows Unity's float color formatting.
    /// </summary>
    public string GetString(NodeHookBase hook)
    {
        return GetColor(hook).ToString();
    }
}
