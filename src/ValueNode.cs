using UnityEngine;

/// <summary>
/// Generic single-value node; U and V are the input and output hook types for T, created here
/// through their parameterless constructors.
/// </summary>
public abstract class ValueNode<T, U, V> : BehaviorNode, iValueNode where U : InHook<V, T>, new() where V : OutHook<U, T>, new()
{
	const string STRING = "string";
	string typeString;
	public T value;

	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		// Both hooks are keyed by this type name, so one node has only one typed input and one
		// typed output.
		typeString = NodeUtils.GetTypeName(typeof(T));

		//adding input hooks
		U ins = new U();
		ins.Init(this, SetValue);
		inputs.Add(typeString, ins);
		//adding input hooks

		//adding output hooks
		V outs = new V();
		outs.Init(this, GetValue);
		outputs.Add(typeString, outs);

		// No separate string output is added when T is already string; the typed output serves
		// that role and a second "string" key is avoided.
		if (typeof(T) != typeof(string))
		{
			outputs.Add(STRING, new StringOutHook (this, GetString));
		}
		//adding output hooks
	}

	public override void CheckRequirements ()
	{
		//setting desired connection state
		inputs[typeString].hookState = HookState.Enabled;
		outputs[typeString].hookState = HookState.Required;

		// Only non-string nodes have the extra output, so the check guards the key lookup.
		if (outputs.ContainsKey(STRING))
		{
			outputs[STRING].hookState = HookState.Required;

			//if any of these are hooked up, then we enable this one to be hooked up
			if(outputs[typeString].GetHook() != null || outputs[STRING].GetHook() != null)
			{
				outputs[STRING].hookState = HookState.Enabled;
				outputs[typeString].hookState = HookState.Enabled;
			}
		}
		//setting desired connection state

		base.CheckRequirements ();
	}

	public T GetValue(NodeHookBase hook)
	{
		return value;
	}

	public void SetValue(T newValue, NodeHookBase hook)
	{
		value = newValue;
	}

	public string GetString(NodeHookBase hook)
	{
		return GetValue(hook).ToString();
	}
}
