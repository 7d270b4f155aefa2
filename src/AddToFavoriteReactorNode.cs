/*
 * Forwards favorites actions to the tree's handler. The "react" trigger asks it to add to
 * favorites, and the "bool" output asks it whether the current state is already there. Both paths
 * log the same error when the tree or its handler is missing.
 */
using UnityEngine;
using Newtonsoft.Json;

public class AddToFavoriteReactorNode : BehaviorNode, iReactorNode {


	[JsonIgnore]
	private const string TREE_HANDLER_NULL_ERROR = "Tree/Exp handler is null";

    public AddToFavoriteReactorNode() {}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		inputs.Add("react", new ReactorHook(this, React));
		outputs.Add("bool", new BoolOutHook(this, GetIfExpPresentInFavs));
	}

	public override void CheckRequirements()
	{
		inputs["react"].hookState = HookState.Required;
		outputs["bool"].hookState = HookState.Required;
		base.CheckRequirements();
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		if (tree != null && tree.handler != null)
		{
			tree.handler.AddToFavorites();
		}
		else
		{
			Debug.LogError(TREE_HANDLER_NULL_ERROR);
		}
	}

	public bool GetIfExpPresentInFavs(NodeHookBase hook)
	{
		if (tree != null && tree.handler != null)
		{
			return tree.handler.CheckIfInFavorites();
		}
		else
		{
			Debug.LogError(TREE_HANDLER_NULL_ERROR);
		}
		// Reached only after the error log, so a missing handler reads as not in favorites.
		return false;
	}
}
