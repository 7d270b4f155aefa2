/*
 * Fires its "react" trigger once on every Update call the node receives.
 */
using UnityEngine;

public class OnUpdateTriggerNode : BehaviorNode, iTriggerNode
{
	public OnUpdateTriggerNode()
	{
	}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		
		outputs.Add("react", new TriggerHook(this));
	}
	
	public override void CheckRequirements()
	{
		outputs["react"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}

    /// <summary>
    /// There is no Alive check here, unlike the gesture triggers, so firing depends only on Update
    /// being called.
    /// </summary>
    public override void Update()
    {
        base.Update();

        (outputs["react"] as TriggerHook).Fire();
    }
}
