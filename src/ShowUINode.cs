/*
 * Passes the game objects from its "panels" input to the handler's ShowUI each time "react" fires.
 * Panels reads the input on first use and caches the array, so later changes to the input are not
 * seen.
 */
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class ShowUINode : BehaviorNode, iReactorNode 
{
	[JsonIgnore] GameObject[] panels;

	public ShowUINode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		inputs.Add("react", new ReactorHook(this, new Reaction(React)));
		inputs.Add("panels", new ObjectInHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["react"].hookState          			 = HookState.Required;
		inputs["panels"].hookState        			 = HookState.Required;
	}

	[JsonIgnore]
	GameObject[] Panels
	{
		get
		{
			if(panels == null)
				panels                         			 = (inputs["panels"] as ObjectInHook).GetObjects().ToArray();
			return panels;
		}
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		tree.handler.ShowUI(Panels);
	}
}
