/*
 * Converts between a Vector4 and its four float components in either direction. To split, the
 * "vector4" input feeds the W, X, Y and Z outputs, either all pushed at once by SetVector4 or
 * pulled one at a time by GetW to GetZ. To combine, the four component inputs build the "vector4"
 * output, pulled through GetVector4 or pushed by SetW to SetZ whenever one component arrives.
 * CheckRequirements keeps the two directions from being wired at the same time.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Vector4SplitterNode : BehaviorNode, iRelayNode
{
	/// <summary>
	/// Logged whenever a getter or setter finds that the hook its direction needs is unconnected.
	/// </summary>
	private string error = "Vector4 Splitter Node is not set correctly!";

    protected override void SetupHooks()
    {
        base.SetupHooks();
        inputs.Remove("object");
        inputs.Add("vector4", new Vector4InHook(this, SetVector4));
		inputs.Add("W", new FloatInHook(this, SetW));
		inputs.Add("X", new FloatInHook(this, SetX));
		inputs.Add("Y", new FloatInHook(this, SetY));
		inputs.Add("Z", new FloatInHook(this, SetZ));
        outputs.Add("vector4", new Vector4OutHook(this, GetVector4));
		outputs.Add("W", new FloatOutHook(this, GetW));
		outputs.Add("X", new FloatOutHook(this, GetX));
		outputs.Add("Y", new FloatOutHook(this, GetY));
		outputs.Add("Z", new FloatOutHook(this, GetZ));
    }

    public override void CheckRequirements()
    {
        // Every hook starts as Required, and the rules below relax or disable hooks according to
        // what is connected.
        inputs["vector4"].hookState = HookState.Required;
		
		inputs["W"].hookState = HookState.Required;
		inputs["X"].hookState = HookState.Required;
		inputs["Y"].hookState = HookState.Required;
		inputs["Z"].hookState = HookState.Required;

        outputs["vector4"].hookState = HookState.Required;

		outputs["W"].hookState = HookState.Required;
		outputs["X"].hookState = HookState.Required;
		outputs["Y"].hookState = HookState.Required;
		outputs["Z"].hookState = HookState.Required;


        // Split mode: a connected vector4 input disables the component inputs and the vector4
        // output.
        if (inputs["vector4"].GetHook() != null)
        {
			inputs["W"].hookState = HookState.Disabled;
			inputs["X"].hookState = HookState.Disabled;
			inputs["Y"].hookState = HookState.Disabled;
			inputs["Z"].hookState = HookState.Disabled;

            outputs["vector4"].hookState = HookState.Disabled;
        }

		
		// Any connected component output makes all four Enabled, so the unused ones are no longer
		// Required.
		if (outputs["W"].GetHook() != null ||
            outputs["X"].GetHook() != null ||
            outputs["Y"].GetHook() != null ||
            outputs["Z"].GetHook() != null
            
            )
        {
			outputs["W"].hookState = HookState.Enabled;
			outputs["X"].hookState = HookState.Enabled;
			outputs["Y"].hookState = HookState.Enabled;
			outputs["Z"].hookState = HookState.Enabled;
		}

		// This rule runs last and overrides the one above. With X connected as an input, the W to
		// Z outputs end Disabled even if one of them is hooked.
		if (inputs["W"].GetHook() != null ||
			inputs["X"].GetHook() != null ||
			inputs["Y"].GetHook() != null ||
			inputs["Z"].GetHook() != null
			)
        {
            inputs["vector4"].hookState = HookState.Disabled;

			outputs["W"].hookState = HookState.Disabled;
			outputs["X"].hookState = HookState.Disabled;
			outputs["Y"].hookState = HookState.Disabled;
			outputs["Z"].hookState = HookState.Disabled;
            
        }
        base.CheckRequirements();
    }

    private Vector4 GetVector4(NodeHookBase hook)
    {
		// The components are read in W, X, Y, Z order but passed to the constructor as x, y, z, w.
		if (inputs["W"].GetHook() != null &&
			inputs["X"].GetHook() != null &&
			inputs["Y"].GetHook() != null &&
			inputs["Z"].GetHook() != null)
		{
			float W = (inputs["W"] as FloatInHook).GetValue();
			float X = (inputs["X"] as FloatInHook).GetValue();
			float Y = (inputs["Y"] as FloatInHook).GetValue();
			float Z = (inputs["Z"] as FloatInHook).GetValue();
            return new Vector4(X, Y, Z, W);
		}

		// Returned as soon as any of the four inputs lacks a connection.
		return Vector4.zero;
    }

	private float GetW(NodeHookBase hook)
	{
		if (inputs["vector4"].GetHook() != null)
		{
			// Each getter reads the whole input vector and returns one component. Without that
			// input it logs and returns 0.
			return (inputs["vector4"] as Vector4InHook).GetValue().w;
		}

		else Debug.LogError(error);
		return 0;
	}

	private float GetX(NodeHookBase hook)
    {
        if (inputs["vector4"].GetHook() != null)
        {
            return (inputs["vector4"] as Vector4InHook).GetValue().x;
        }
		
        else Debug.LogError(error);
		return 0;
	}

	private float GetY(NodeHookBase hook)
    {
        if (inputs["vector4"].GetHook() != null)
        {
            return (inputs["vector4"] as Vector4InHook).GetValue().y;
        }
		
        else Debug.LogError(error);
		return 0;
	}

	private float GetZ(NodeHookBase hook)
    {
        if (inputs["vector4"].GetHook() != null)
        {
            return (inputs["vector4"] as Vector4InHook).GetValue().z;
        }
		
        else Debug.LogError(error);
		return 0;
	}

	private void SetW(float w, NodeHookBase hook)
    {
        if (outputs["vector4"].GetHook() != null)
        {
            // The other three components are read from the X, Y and Z inputs. Unless all four
            // component inputs are connected they are 0.
            Vector4 vector4 = GetVector4(hook);
            // The pushed w overrides whatever GetVector4 read for W.
            vector4.w = w;
            (outputs["vector4"] as Vector4OutHook).SetValue(vector4);
        }
        else Debug.LogError(error);
	}

    private void SetX(float x, NodeHookBase hook)
    {
        if (outputs["vector4"].GetHook() != null)
        {
            // As in SetW, the pushed value replaces one component of the vector read from the
            // inputs. A pulled (0, 2, 3, 1) with 5 pushed on X gives (5, 2, 3, 1).
            Vector4 vector4 = GetVector4(hook);
            vector4.x = x;
            (outputs["vector4"] as Vector4OutHook).SetValue(vector4);
        }
		else Debug.LogError(error);
	}

    private void SetY(float y, NodeHookBase hook)
    {
        if (outputs["vector4"].GetHook() != null)
        {
            Vector4 vector4 = GetVector4(hook);
            vector4.y = y;
            (outputs["vector4"] as Vector4OutHook).SetValue(vector4);
        }
		else Debug.LogError(error);
	}

    private void SetZ(float z, NodeHookBase hook)
    {
        if (outputs["vector4"].GetHook() != null)
        {
            Vector4 vector4 = GetVector4(hook);
            vector4.z = z;
            (outputs["vector4"] as Vector4OutHook).SetValue(vector4);
        }
		else Debug.LogError(error);
	}

    private void SetVector4(Vector4 v, NodeHookBase hook)
    {
        // Only connected component outputs are written, and the other components of v are dropped.
        if (outputs["W"].GetHook() != null)
        {
            (outputs["W"] as FloatOutHook).SetValue(v.w);
        }

        if (outputs["X"].GetHook() != null)
        {
            (outputs["X"] as FloatOutHook).SetValue(v.x);
        }

        if (outputs["Y"].GetHook() != null)
        {
            (outputs["Y"] as FloatOutHook).SetValue(v.y);
        }

        if (outputs["Z"].GetHook() != null)
        {
            (outputs["Z"] as FloatOutHook).SetValue(v.z);
        }
    }
}
