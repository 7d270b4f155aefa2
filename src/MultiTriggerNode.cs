/*
 * Acts as an AND gate: it fires "react" once every node hooked into its "trigger" input has fired
 * at least once.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class MultiTriggerNode : BehaviorNode, iTriggerNode 
{
	public bool shouldLoop                	 = false;

	/// <summary>
	/// Maps the NodeID of each source that has fired to its hook name. Because it is keyed by node,
	/// repeated fires from one node count only once.
	/// </summary>
	readonly Dictionary<string, string> inputTriggerHooks
	                                   			 = new Dictionary<string, string>();
	bool hasTriggered                       	 = false;

	public MultiTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		inputs.Add("trigger", new ReactorHook(this, new Reaction(React)));
		outputs.Add("react", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["trigger"].hookState			 	= HookState.Required;
		outputs["react"].hookState            		= HookState.Required;

		base.CheckRequirements();
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		if(outputs["react"] != null)
		{
			List<NodeHookBase> hooks				= (inputs["trigger"] as ReactorHook).GetHooks();
			if(hooks != null)
			{
				if(!inputTriggerHooks.ContainsKey(hook.NodeID))
				   inputTriggerHooks.Add(hook.NodeID, hook.Name);
				
				// Completion is a count check: with three hooked sources, the third distinct
				// NodeID to fire sets off "react". Without shouldLoop, hasTriggered blocks every
				// later fire; with it, the record is cleared so the next full round fires again.
				if(hooks.Count == inputTriggerHooks.Count && !hasTriggered)
				{
					(outputs["react"] as TriggerHook).Fire();
					hasTriggered				= true;

					if(shouldLoop)
					{
						inputTriggerHooks.Clear();
						hasTriggered				= false;
					}
				}
			}
		}
	}
}
