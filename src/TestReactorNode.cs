/*
 * Logs text to the console: on "react" it logs the value of the "string" input when that input is
 * hooked, and otherwise its own text field. StringIn logs each string that is pushed into that
 * input.
 */
using UnityEngine;

public class TestReactorNode : BehaviorNode, iReactorNode 
{
	public string text;

	public TestReactorNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		inputs.Add("react", new ReactorHook(this, new Reaction(React)));
		inputs.Add("string", new StringInHook(this, StringIn));
	}

	public override void CheckRequirements()
	{
		inputs["react"].hookState                   = HookState.Required;

		base.CheckRequirements();
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		if(inputs["string"].GetHook() != null)
		   Debug.Log((inputs["string"] as StringInHook).GetValue());
		else 
		   Debug.Log(text);
	}
	
	void StringIn(string newString, NodeHookBase hook)
	{
		Debug.Log(newString);
	}
}
