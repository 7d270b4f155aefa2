/*
 * Converts between a Vector3 and its X, Y and Z floats in either direction. In split mode a value
 * on the vector3 input is pushed to whichever X, Y and Z outputs are connected, and pulled
 * component outputs read the vector3 input. In join mode a value on any component input pushes a
 * rebuilt vector to the vector3 output, taking the other two components from GetVector3. A pulled
 * vector3 output is built from the three component inputs. CheckRequirements disables the opposite
 * mode's hooks once one side is connected.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Vector3SplitterNode : BehaviorNode, iRelayNode
{
	private string error = "Vector3 Splitter Node is not set correctly!";
	
	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		inputs.Remove("object");
		inputs.Add ("vector3", new Vector3InHook (this, SetVector3));
		inputs.Add ("X", new FloatInHook (this, SetX));
		inputs.Add ("Y", new FloatInHook (this, SetY));	
		inputs.Add ("Z", new FloatInHook (this, SetZ));	
		outputs.Add ("vector3", new Vector3OutHook (this, GetVector3));
		outputs.Add ("X", new FloatOutHook (this, GetX));
		outputs.Add ("Y", new FloatOutHook (this, GetY));		
		outputs.Add ("Z", new FloatOutHook (this, GetZ));		
	}	
	
	public override void CheckRequirements ()
	{
		inputs ["vector3"].hookState = HookState.Required;
		inputs ["X"].hookState = HookState.Required;
		inputs ["Y"].hookState = HookState.Required;
		inputs ["Z"].hookState = HookState.Required;
		
		outputs ["vector3"].hookState = HookState.Required;
		outputs ["X"].hookState = HookState.Required;
		outputs ["Y"].hookState = HookState.Required;
		outputs ["Z"].hookState = HookState.Required;
		
		// A connected vector3 input puts the node in split mode: the component inputs and the
		// vector3 output are switched off.
		if(inputs["vector3"].GetHook() != null) {
			inputs["X"].hookState = HookState.Disabled;
			inputs["Y"].hookState = HookState.Disabled;
			inputs["Z"].hookState = HookState.Disabled;
			outputs["vector3"].hookState = HookState.Disabled;
		}
		
		// One connected component output is enough, and the others become optional.
		if(outputs["X"].GetHook() != null || outputs["Y"].GetHook() != null || outputs["Z"].GetHook() != null) {
			outputs["X"].hookState = HookState.Enabled;
			outputs["Y"].hookState = HookState.Enabled;
			outputs["Z"].hookState = HookState.Enabled;
		}
		
		// Runs last, so in join mode it overrides the Enabled state just given to the component
		// outputs.
		if(inputs["X"].GetHook() != null || inputs["Y"].GetHook() != null || inputs["Z"].GetHook() != null) {
			inputs["vector3"].hookState = HookState.Disabled;
			outputs["X"].hookState = HookState.Disabled;
			outputs["Y"].hookState = HookState.Disabled;
			outputs["Z"].hookState = HookState.Disabled;
		}		
		
		base.CheckRequirements ();
	}

	private Vector3 GetVector3 (NodeHookBase hook)
	{
		// All three component inputs must be connected; any missing one makes the result (0, 0,
		// 0), not a partial vector.
		if (inputs ["X"].GetHook () != null && inputs ["Y"].GetHook () != null && inputs ["Z"].GetHook () != null) {
			float x = ((FloatInHook) inputs ["X"]).GetValue ();
			float y = ((FloatInHook) inputs ["Y"]).GetValue ();
			float z = ((FloatInHook) inputs ["Z"]).GetValue ();
			return new Vector3 (x, y, z);
		}
		return Vector3.zero;
	}
	private float GetX (NodeHookBase hook)
	{
		if (inputs ["vector3"].GetHook () != null) {
			return ((Vector3InHook) inputs ["vector3"]).GetValue ().x;
		}
		// Logged in join mode, when a component is pulled without a vector3 input; 0 is returned.
		Debug.LogError (error);
		return 0;
	}
	private float GetY (NodeHookBase hook)
	{
		if (inputs ["vector3"].GetHook () != null) {
			return ((Vector3InHook) inputs ["vector3"]).GetValue ().y;
		}
		Debug.LogError (error);
		return 0;
	}
	private float GetZ (NodeHookBase hook)
	{
		if (inputs ["vector3"].GetHook () != null) {
			return ((Vector3InHook) inputs ["vector3"]).GetValue ().z;
		}
		Debug.LogError (error);
		return 0;
	}
	private void SetX (float x, NodeHookBase hook)
	{
		if (outputs ["vector3"].GetHook () != null) {
			// The other two components are read from the Y and Z inputs. Unless all three
			// component inputs are connected they are 0, so setting X to 5 sends (5, 0, 0).
			Vector3 newV = GetVector3 (hook);
			newV.x = x;
			((Vector3OutHook) outputs ["vector3"]).SetValue (newV);
		} else {
			Debug.LogError (error);
		}
	}
	private void SetY (float y, NodeHookBase hook)
	{
		if (outputs ["vector3"].GetHook () != null) {
			// With the X and Z inputs reading 1 and 3, setting Y to 7 sends (1, 7, 3).
			Vector3 newV = GetVector3 (hook);
			newV.y = y;
			((Vector3OutHook) outputs ["vector3"]).SetValue (newV);
		} else {
			Debug.LogError (error);
		}
	}
	private void SetZ (float z, NodeHookBase hook)
	{
		if (outputs ["vector3"].GetHook () != null) {
			Vector3 newV = GetVector3 (hook);
			newV.z = z;
			((Vector3OutHook) outputs ["vector3"]).SetValue (newV);
		} else {
			Debug.LogError (error);
		}
	}
	private void SetVector3 (Vector3 v, NodeHookBase hook)
	{		
		// Components go only to connected outputs, so unconnected ones are skipped without an
		// error.
		if (outputs ["X"].GetHook () != null) {
			((FloatOutHook) outputs ["X"]).SetValue (v.x); 
		} 		
		if (outputs ["Y"].GetHook () != null) {
			((FloatOutHook) outputs ["Y"]).SetValue (v.y); 
		} 		
		if (outputs ["Z"].GetHook () != null) {
			((FloatOutHook) outputs ["Z"]).SetValue (v.z); 
		} 		
	}
}
