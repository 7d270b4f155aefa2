/*
 * Graph node holding one Vector3, which can be set whole or per component and read as the vector,
 * its components or a string. CheckRequirements decides which hooks may or must connect: feeding
 * the whole vector and feeding the components exclude each other.
 */
using UnityEngine;

public class Vector3ValueNode : BehaviorNode, iValueNode
{
	/// <summary>
	/// Starts at (1, 1, 1) until an input writes to it.
	/// </summary>
	public Vector3 value = Vector3.one;

	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		inputs.Add ("vector3", new Vector3InHook (this, SetVector3));
		inputs.Add ("X", new FloatInHook(this, SetX));
		inputs.Add ("Y", new FloatInHook(this, SetY));
		inputs.Add ("Z", new FloatInHook(this, SetZ));

		outputs.Add ("vector3", new Vector3OutHook(this, GetVector3));
		outputs.Add ("X", new FloatOutHook(this, GetX));
		outputs.Add ("Y", new FloatOutHook(this, GetY));
		outputs.Add ("Z", new FloatOutHook(this, GetZ));
		outputs.Add ("string", new StringOutHook(this, GetString));
	}

	public override void CheckRequirements ()
	{
		inputs["vector3"].hookState = HookState.Enabled;
		inputs["X"].hookState = HookState.Enabled;
		inputs["Y"].hookState = HookState.Enabled;
		inputs["Z"].hookState = HookState.Enabled;

		outputs["vector3"].hookState = HookState.Required;
		outputs["X"].hookState = HookState.Required;
		outputs["Y"].hookState = HookState.Required;
		outputs["Z"].hookState = HookState.Required;
		outputs["string"].hookState = HookState.Required;

		if (inputs["vector3"].GetHook() != null)
		{
			inputs["X"].hookState = HookState.Disabled;
			inputs["Y"].hookState = HookState.Disabled;
			inputs["Z"].hookState = HookState.Disabled;
		}
		// Checked after the vector input and wins over it: once any component is connected, all
		// three become required and the vector input is disabled, so connecting only X leaves Y
		// and Z required too.
		if (inputs["X"].GetHook() != null || inputs["Y"].GetHook() != null || inputs["Z"].GetHook() != null)
		{
			inputs["vector3"].hookState = HookState.Disabled;

			inputs["X"].hookState = HookState.Required;
			inputs["Y"].hookState = HookState.Required;
			inputs["Z"].hookState = HookState.Required;
		}
		// Until some output is connected, all outputs are Required; one connection relaxes all of
		// them to Enabled.
		if (outputs["vector3"].GetHook() != null 
			|| outputs["X"].GetHook() != null 
			|| outputs["Y"].GetHook() != null 
			|| outputs["Z"].GetHook() != null
			|| outputs["string"].GetHook() != null)
		{
			outputs["vector3"].hookState = HookState.Enabled;
			outputs["X"].hookState = HookState.Enabled;
			outputs["Y"].hookState = HookState.Enabled;
			outputs["Z"].hookState = HookState.Enabled;
			outputs["string"].hookState = HookState.Enabled;
		}
		base.CheckRequirements ();
	}

	public Vector3 GetVector3(NodeHookBase hook)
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

	public float GetZ(NodeHookBase hook)
	{
		return value.z;
	}

	void SetVector3(Vector3 vector, NodeHookBase hook)
	{
		value = vector;
	}

	void SetX(float x, NodeHookBase hook)
	{
		// value is a field, so one component is written in place and the other two keep their
		// values.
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
		// Uses Vector3.ToString, so the text follows Unity's default vector formatting.
		return GetVector3(hook).ToString();
	}
}
