/*
 * Holds one Color32 value that graph hooks can set whole or per channel, and read back whole, per
 * channel or as text. SetupHooks registers five inputs and six outputs, and every one of them
 * reads or writes the single value field. CheckRequirements then marks each hook as disabled,
 * optional or required, based on which hooks currently report a link. Channel inputs arrive as
 * floats and are clamped into the byte range 0 to 255 before being stored, and channel outputs
 * widen the byte back to a float.
 */
using UnityEngine;

public class Color32ValueNode : BehaviorNode, iValueNode
{
    /// <summary>
    /// Starts as all zero, including alpha, so an unset node yields fully transparent black.
    /// </summary>
    public Color32 value = new Color32(0, 0, 0, 0);

    public Color32ValueNode()
	{
	}


    /// <summary>
    /// The keys registered here are the same strings CheckRequirements indexes by, so a key renamed
    /// here must be renamed there as well.
    /// </summary>
    protected override void SetupHooks()
    {
        base.SetupHooks();

        inputs.Add("color32", new Color32InHook(this, SetColor32));
        inputs.Add("r", new FloatInHook(this, (float r, NodeHookBase hook) => { SetR(r, hook); }));
        inputs.Add("g", new FloatInHook(this, (float g, NodeHookBase hook) => { SetG(g, hook); }));
        inputs.Add("b", new FloatInHook(this, (float b, NodeHookBase hook) => { SetB(b, hook); }));
        inputs.Add("a", new FloatInHook(this, (float a, NodeHookBase hook) => { SetA(a, hook); }));

        outputs.Add("color32", new Color32OutHook(this, GetColor32));
        outputs.Add("r", new FloatOutHook(this, GetR));
        outputs.Add("g", new FloatOutHook(this, GetG));
        outputs.Add("b", new FloatOutHook(this, GetB));
        outputs.Add("a", new FloatOutHook(this, GetA));

        outputs.Add("string", new StringOutHook(this, GetString));
    }

    /// <summary>
    /// Starts from a baseline where every input is Enabled and every output is Required, then
    /// adjusts it in three blocks. The blocks run in order, so a later block overrides an earlier
    /// one.
    /// </summary>
    public override void CheckRequirements()
    {
        inputs["color32"].hookState = HookState.Enabled;
        inputs["r"].hookState = HookState.Enabled;
        inputs["g"].hookState = HookState.Enabled;
        inputs["b"].hookState = HookState.Enabled;
        inputs["a"].hookState = HookState.Enabled;

        outputs["color32"].hookState = HookState.Required;
        outputs["r"].hookState = HookState.Required;
        outputs["g"].hookState = HookState.Required;
        outputs["b"].hookState = HookState.Required;
        outputs["a"].hookState = HookState.Required;
        outputs["string"].hookState = HookState.Required;

        // A linked whole-color input makes the four channel inputs unusable, so the two ways of
        // setting the value are not mixed.
        if (inputs["color32"].GetHook() != null)
        {
            inputs["r"].hookState = HookState.Disabled;
            inputs["g"].hookState = HookState.Disabled;
            inputs["b"].hookState = HookState.Disabled;
            inputs["a"].hookState = HookState.Disabled;
        }
        // Runs after the color32 check, so if both the whole color and any channel report a hook,
        // the channels win. In that case color32 is disabled and all four channels become
        // required, even the ones that are not linked.
        if (inputs["r"].GetHook() != null || inputs["g"].GetHook() != null || inputs["b"].GetHook() != null || inputs["a"].GetHook() != null)
        {
            inputs["color32"].hookState = HookState.Disabled;
            inputs["r"].hookState = HookState.Required;
            inputs["g"].hookState = HookState.Required;
            inputs["b"].hookState = HookState.Required;
            inputs["a"].hookState = HookState.Required;
        }
        // Once any single output reports a hook, every output drops from Required to Enabled. The
        // node therefore needs at least one consumer, but no particular one.
        if (outputs["color32"].GetHook() != null || outputs["r"].GetHook() != null || outputs["g"].GetHook() != null || outputs["b"].GetHook() != null || outputs["a"].GetHook() != null || outputs["string"].GetHook() != null)
        {
            outputs["color32"].hookState = HookState.Enabled;
            outputs["r"].hookState = HookState.Enabled;
            outputs["g"].hookState = HookState.Enabled;
            outputs["b"].hookState = HookState.Enabled;
            outputs["a"].hookState = HookState.Enabled;
            outputs["string"].hookState = HookState.Enabled;
        }
        
        base.CheckRequirements();
    }

    public Color32 GetColor32(NodeHookBase hook)
    {
        return value;
    }

    /// <summary>
    /// Each channel getter widens the stored byte to a float, so the result is always a whole
    /// number from 0 to 255.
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

    void SetColor32(Color32 color, NodeHookBase hook)
    {
        value = color;
    }

    /// <summary>
    /// Clamps the value to 0..255 and logs a warning when it is out of range. In-range values are
    /// cast to byte, which drops the fraction: 12.7 stores 12, -3 stores 0 with a warning, and 300
    /// stores 255 with a warning.
    /// </summary>
    void SetR(float r, NodeHookBase hook)
    {
        if (r < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.r = 0;
        }
        else if (r > 255)
        {
            Debug.LogWarning("This value can not be larger than 255, it will be set to 255!");
            value.r = 255;
        }
        else
        {
            value.r = (byte)r;
        }
    }


    /// <summary>
    /// Same clamp and truncation as SetR, applied to the green byte.
    /// </summary>
    void SetG(float g, NodeHookBase hook)
    {
        if (g < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.g = 0;
        }
        else if (g > 255)
        {
            Debug.LogWarning("This value can not be larger than 255, it will be set to 255!");
            value.g = 255;
        }
        else
        {
            value.g = (byte)g;
        }
    }

    /// <summary>
    /// Same clamp and truncation as SetR, applied to the blue byte.
    /// </summary>
    void SetB(float b, NodeHookBase hook)
    {
        if (b < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.b = 0;
        }
        else if (b > 255)
        {
            Debug.LogWarning("This value can not be larger than 255, it will be set to 255!");
            value.b = 255;
        }
        else
        {
            value.b = (byte)b;
        }
    }

    /// <summary>
    /// Same clamp and truncation as SetR, applied to alpha, where 0 is fully transparent.
    /// </summary>
    void SetA(float a, NodeHookBase hook)
    {
        if (a < 0)
        {
            Debug.LogWarning("This value can not be negtive, it will be set to 0!");
            value.a = 0;
        }
        else if (a > 255)
        {
            Debug.LogWarning("This value can not be larger than 255, it will be set to 255!");
            value.a = 255;
        }
        else
        {
            value.a = (byte)a;
        }
    }

    /// <summary>
    /// Uses Color32's own ToString, so the text shows the stored byte values.
    /// </summary>
    public string GetString(NodeHookBase hook)
    {
        return GetColor32(hook).ToString();
    }
}
