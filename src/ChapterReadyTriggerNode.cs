/*
 * Watches the owning tree's ExperienceHandler and fires "trigger" once, on the first frame it
 * reports this node's chapter as ready. The "bool" output lets other nodes ask for the same
 * readiness on demand. The unserialized fired flag stops the trigger from repeating.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ChapterReadyTriggerNode : BehaviorNode, iTriggerNode 
{
	[JsonIgnore]
	const string TREE_HANDLER_NULL_ERROR = "Tree/Handler is null";

	public int chapter;

	[JsonIgnore]
	bool fired;

	public ChapterReadyTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		// Outputs
		outputs.Add("bool", new BoolOutHook(this, GetIfNextChapterReady));
		outputs.Add("trigger", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		outputs["bool"].hookState      					= HookState.Enabled;
		outputs["trigger"].hookState   					= HookState.Required;

		base.CheckRequirements();
	}
	
	public bool GetIfNextChapterReady(NodeHookBase hook)
	{
		if(tree != null)
		{
			ExperienceHandler handler          				= tree.handler as ExperienceHandler;
			if(handler != null)
				return handler.IsChapterReady(chapter - 1);
		}
		
		Debug.LogError(TREE_HANDLER_NULL_ERROR);
		return false;
	}
	
	public override void Update()
	{
		base.Update();
		
		if(!fired)
		{
			if(tree != null)
			{
				ExperienceHandler handler				= tree.handler as ExperienceHandler;
				if(handler != null && handler.IsChapterReady(chapter - 1))
				{
					(outputs["trigger"] as TriggerHook).Fire();
					fired						= true;
					return;
				}
				// When the handler is present but the chapter is not ready yet, the method returns
				// quietly and checks again next frame.
				if(handler != null)
					return;
			}
			
			// Logged every frame while the tree or handler is missing.
			Debug.LogError(TREE_HANDLER_NULL_ERROR);
		}
	}
}
