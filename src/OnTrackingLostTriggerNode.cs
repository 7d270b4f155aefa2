/*
 * Fires its "react" trigger whenever the static TargetManager reports that tracking of a target
 * was lost, for any target.
 */
using UnityEngine;
using Targets;

public class OnTrackingLostTriggerNode : BehaviorNode, iTriggerNode
{
	public OnTrackingLostTriggerNode()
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

	protected override void Activate()
	{
		base.Activate();

		// Removing the handler before adding it keeps repeated activations from subscribing twice,
		// which would fire the trigger twice per event.
		TargetManager.TrackingLostEvent -= FireReactor;
		TargetManager.TrackingLostEvent += FireReactor;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		// The event is static and outlives this node, so the handler must be detached here or it
		// keeps firing after destruction.
		TargetManager.TrackingLostEvent -= FireReactor;
	}

	void FireReactor(IARTarget target)
	{
		(outputs["react"] as TriggerHook).Fire();
	}
}
