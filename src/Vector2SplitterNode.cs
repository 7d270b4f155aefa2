/*
 * Converts between a Vector2 and its X and Y floats in either direction. In split mode the vector2
 * input pushes its components to connected X and Y outputs, and pulled X or Y outputs read the
 * vector2 input. In join mode a value on the X or Y input pushes a rebuilt vector to the vector2
 * output, and a pulled vector2 output is assembled from the X and Y inputs. CheckRequirements
 * disables the hooks of the opposite mode once one side is connected.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Vector2SplitterNode : BehaviorNode, iRelayNode
{
	private string error = "Vector2 Splitter Node is not set correctly!";
	
	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		inputs.Remove("object");
		inputs.Add ("vector2", new Vector2InHook (this, SetVector2));
		inputs.Add ("X", new FloatInHook (this, SetX));
		inputs.Add ("Y", new FloatInHook (this, SetY));	
		outputs.Add ("vector2", new Vector2OutHook (this, GetVector2));
		outputs.Add ("X", new FloatOutHook (this, GetX));
		outputs.Add ("Y", new FloatOutHook (this, GetY));		
	}	
	
	public override void CheckRequirements ()
	{
		inputs ["vector2"].hookState = HookState.Required;
		inputs ["X"].hookState = HookState.Required;
		inputs ["Y"].hookState = HookState.Required;
		
		outputs ["vector2"].hookState = HookState.Required;
		outputs ["X"].hookState = HookState.Required;
		outputs ["Y"].hookState = HookState.Required;
		
		// The three rules run in order, so a later one overrides an earlier one on the same hook.
		if(inputs["vector2"].GetHook() != null) {
			inputs["X"].hookState = HookState.Disabled;
			inputs["Y"].hookState = HookState.Disabled;
			outputs["vector2"].hookState = HookState.Disabled;
		}
		
		// Either component output alone is enough, so both become optional once one is connected.
		if(outputs["X"].GetHook() != null || outputs["Y"].GetHook() != null) {
			outputs["X"].hookState = HookState.Enabled;
			outputs["Y"].hookState = HookState.Enabled;
		}
		
		// Connecting X or Y also disables the X and Y outputs, overriding the Enabled state set
		// just above.
		if(inputs["X"].GetHook() != null || inputs["Y"].GetHook() != null) {
			inputs["vector2"].hookState = HookState.Disabled;
			outputs["X"].hookState = HookState.Disabled;
			outputs["Y"].hookState = HookState.Disabled;
		}		
		
		base.CheckRequirements ();
	}

	private Vector2 GetVector2 (NodeHookBase hook)
	{
		// Both component inputs must be connected; with only X connected this returns (0, 0).
		if (inputs ["X"].GetHook () != null && inputs ["Y"].GetHook () != null) {
			float x = ((FloatInHook) inputs ["X"]).GetValue ();
			float y = ((FloatInHook) inputs ["Y"]).GetValue ();
			return new Vector2 (x, y);
		}
		return Vector2.zero;
	}
	private float GetX (NodeHookBase hook)
	{
		if (inputs ["vector2"].GetHook () != null) {
			return ((Vector2InHook) inputs ["vector2"]).GetValue ().x;
		}
		// Reached in join mode, where no vector2 input is connected; the error is logged and 0
		// returned.
		Debug.LogError (error);
		return 0;
	}
	private float GetY (NodeHookBase hook)
	{
		if (inputs ["vector2"].GetHook () != null) {
			return ((Vector2InHook) inputs ["vector2"]).GetValue ().y;
		}
		Debug.LogError (error);
		return 0;
	}
	private void SetX (float x, NodeHookBase hook)
	{
		if (outputs ["vector2"].GetHook () != null) {
			// The other component is read from the Y input. When that input is not
			// connected, 0 is supplied.
			float y = inputs ["Y"].GetHook () != null ? ((FloatInHook) inputs ["Y"]).GetValue () : 0f;
			Vector2 newV = new Vector2 (x, y);
			((Vector2OutHook) outputs ["vector2"]).SetValue (newV);
		} else {
			Debug.LogError (error);
		}
	}
	private void SetY (float y, NodeHookBase hook)
	{
		if (outputs ["vector2"].GetHook () != null) {
			// Mirrors SetX: x comes from the X input, or 0 when that input is not connected.
			float x = inputs ["X"].GetHook () != null ? ((FloatInHook) inputs ["X"]).GetValue () : 0f;
			Vector2 newV = new Vector2 (x, y);
			((Vector2OutHook) outputs ["vector2"]).SetValue (newV);
		} else {
			Debug.LogError (error);
		}
	}
	private void SetVector2 (Vector2 v, NodeHookBase hook)
	{		
		// Each component is pushed only to a connected output, so with a lone X output v.x is sent
		// and v.y is dropped.
		if (outputs ["X"].GetHook () != null) {
			((FloatOutHook) outputs ["X"]).SetValue (v.x); 
		} 	
		
		if (outputs ["Y"].GetHook () != null) {
			((FloatOutHook) outputs ["Y"]).SetValue (v.y); 
		} 	
	}
}
