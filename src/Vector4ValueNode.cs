/*
 * Graph node holding one Vector4, built like the Vector3 node but with an extra W hook on each
 * side. Whole-vector and per-component inputs exclude each other, and the outputs stay Required
 * until any one of them is connected.
 */
using UnityEngine;

public class Vector4ValueNode : BehaviorNode, iValueNode
{
	/// <summary>
	/// Starts at (1, 1, 1, 1) until an input writes to it.
	/// </summary>
	public Vector4 value = Vector4.one;

	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		// Hooks are keyed by name, and CheckRequirements looks them up by the same strings, so a
		// renamed key must change in both places.
		inputs.Add ("vector4", new Vector4InHook (this, SetVector4));
		inputs.Add ("W", new FloatInHook(this, SetW));
		inputs.Add ("X", new FloatInHook(this, SetX));
		inputs.Add ("Y", new FloatInHook(this, SetY));
		inputs.Add ("Z", new FloatInHook(this, SetZ));

		outputs.Add ("vector4", new Vector4OutHook(this, GetVector4));
		outputs.Add ("W", new FloatOutHook(this, GetW));
		outputs.Add ("X", new FloatOutHook(this, GetX));
		outputs.Add ("Y", new FloatOutHook(this, GetY));
		outputs.Add ("Z", new FloatOutHook(this, GetZ));
		outputs.Add ("string", new StringOutHook(this, GetString));
	}

	public override void CheckRequirements ()
	{
		inputs["vector4"].hookState = HookState.Enabled;
		inputs["W"].hookState = HookState.Enabled;
		inputs["X"].hookState = HookState.Enabled;
		inputs["Y"].hookState = HookState.Enabled;
		inputs["Z"].hookState = HookState.Enabled;

		outputs["vector4"].hookState = HookState.Required;
		outputs["W"].hookState = HookState.Required;
		outputs["X"].hookState = HookState.Required;
		outputs["Y"].hookState = HookState.Required;
		outputs["Z"].hookState = HookState.Required;
		outputs["string"].hookState = HookState.Required;

		if (inputs["vector4"].GetHook() != null)
		{
			inputs["W"].hookState = HookState.Disabled;
			inputs["X"].hookState = HookState.Disabled;
			inputs["Y"].hookState = HookState.Disabled;
			inputs["Z"].hookState = HookState.Disabled;
		}
		// Runs after the vector check and wins over it: if only W is connected, the vector input
		// is disabled and X, Y and Z become required too, so all four components must be fed.
		if (inputs["W"].GetHook() != null || inputs["X"].GetHook() != null || inputs["Y"].GetHook() != null || inputs["Z"].GetHook() != null)
		{
			inputs["vector4"].hookState = HookState.Disabled;
			
			inputs["W"].hookState = HookState.Required;
			inputs["X"].hookState = HookState.Required;
			inputs["Y"].hookState = HookState.Required;
			inputs["Z"].hookState = HookState.Required;
		}
		// One connected output, including the string one, relaxes every output from Required to
		// Enabled.
		if (outputs["vector4"].GetHook() != null 
			|| outputs["W"].GetHook() != null 
			|| outputs["X"].GetHook() != null 
			|| outputs["Y"].GetHook() != null 
			|| outputs["Z"].GetHook() != null
			|| outputs["string"].GetHook() != null)
		{
			outputs["vector4"].hookState = HookState.Enabled;
			outputs["W"].hookState = HookState.Enabled;
			outputs["X"].hookState = HookState.Enabled;
			outputs["Y"].hookState = HookState.Enabled;
			outputs["Z"].hookState = HookState.Enabled;
			outputs["string"].hookState = HookState.Enabled;
		}
		base.CheckRequirements ();
	}

	public Vector4 GetVector4(NodeHookBase hook)
	{
		return value;
	}

	public float GetW(NodeHookBase hook)
	{
		return value.w;
	}

	public float GetX(NodeHookBase hook)
	{
		return value.x;
	}

	public float GetY(NodeHookBase hook)
	{
		return value.y;
	}

	public float GetZ(NodeHookBase hook)
	{
		return value.z;
	}

	void SetVector4(Vector4 vector, NodeHookBase hook)
	{
		value = vector;
	}

	void SetW(float w, NodeHookBase hook)
	{
		// Each setter writes one component of the field in place and leaves the other three as
		// they were; setting W to 0 from the default gives (1, 1, 1, 0).
		value.w = w;
	}

	void SetX(float x, NodeHookBase hook)
	{
		value.x = x;
	}

	void SetY(float y, NodeHookBase hook)
	{
		value.y = y;
	}

	void SetZ(float z, NodeHookBase hook)
	{
		value.z = z;
	}

	public string GetString(NodeHookBase hook)
	{
		// The text comes from Vector4.ToString, which lists x, y and z and then w.
		return GetVector4(hook).ToString();
	}
}
