/*
 * Decides whether the handler's current target is held vertically with respect to gravity, and
 * fires "vertical" or "other" to match. Activate checks that a target exists, turns on the
 * gyroscope, and finds or adds a BehaviorNodeObjectHelper on the target to run coroutines. React
 * starts CheckVerticality on that helper. The coroutine waits until the gyroscope is enabled,
 * skips one more frame, then tests IsTargetVertical.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;

public class TargetOrientationReactorNode : BehaviorNode, iReactorNode 
{
	[JsonIgnore]
	const string VERTICAL_TRIGGER_WARNING = "Vertical trigger for target not set";

	[JsonIgnore]
	const string NON_VERTICAL_TRIGGER_WARNING = "Non-vertical trigger for target not set";

	[JsonIgnore]
	const string TARGET_ERROR = "Target not present";

	[JsonIgnore]
	const string OBJECT_WARNING = "Tree/Experience Handler/Target is null in activate";

	[JsonIgnore]
	const string HELPER_WARNING = "Object helper is null";

	[JsonIgnore]
	BehaviorNodeObjectHelper helper;

	public TargetOrientationReactorNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		// Inputs
		inputs.Add("react", new ReactorHook(this, new Reaction(React)));

		// Outputs
		outputs.Add("vertical", new TriggerHook(this));
		outputs.Add("other", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["react"].hookState 							= HookState.Required;

		outputs["vertical"].hookState 						= HookState.Required;
		outputs["other"].hookState 						= HookState.Required;

		// Both outputs are Required until one is hooked; hooking either one relaxes the other to
		// Enabled.
		if(outputs["vertical"].GetHook() != null)
		   outputs["other"].hookState 					= HookState.Enabled;

		if(outputs["other"].GetHook() != null)
		   outputs["vertical"].hookState 					= HookState.Enabled;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		if(tree == null || tree.handler == null || tree.handler.GetTarget() == null)
		{
			Debug.LogWarning(OBJECT_WARNING);
			return;
		}

		Input.gyro.enabled = true;

		// The helper is looked up only while the stored one is null, so later activations keep the
		// helper found first.
		if(helper == null)
		{
			helper                                			= tree.handler.GetTarget().GetComponent<BehaviorNodeObjectHelper>();
			if(helper == null)
				helper                              			= tree.handler.GetTarget().AddComponent<BehaviorNodeObjectHelper>();
		}
	}

	protected override void Deactivate()
	{
		if(helper != null)
		   helper.StopCoroutine(CheckVerticality());
	}

	public override void Init(BehaviorTreeBase tree)
	{
		base.Init(tree);
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		GameObject target                         			= tree.handler.GetTarget();
		if(target != null)
		{
			// If Activate returned early, helper stays null and React only logs a warning.
			if(helper != null)
				helper.RunCoroutine(CheckVerticality());
			else
				Debug.LogWarning(HELPER_WARNING);
		}
		else 
			Debug.LogError(TARGET_ERROR);
	}

	[JsonIgnore]
	public bool IsTargetVertical
	{
		get
		{
			// The negated gyroscope gravity is mapped from camera space into world space and
			// dotted with the target's forward axis. For unit vectors, a dot product above 0.5
			// means they lie within 60 degrees of each other, since cos 60° is 0.5.
			Vector3 down                          			= Camera.main.transform.TransformDirection(Gravity * -1);
			Vector3 dir                           			= (tree.handler.GetTarget().transform.rotation) * Vector3.forward;
			float verticality                     			= Vector3.Dot(down, dir);
			return (verticality > 0.5f);
		}
	}

	[JsonIgnore]
	Vector3 Gravity
	{
		get
		{
			return new Vector3(Input.gyro.gravity.x, Input.gyro.gravity.y, -1 * Input.gyro.gravity.z);
		}
	}

	IEnumerator CheckVerticality()
	{
		while(!Input.gyro.enabled)
		{
			Input.gyro.enabled 						= true;
			yield return null;
		}

		// This extra yield lets one frame pass after the gyroscope is enabled, before gravity is
		// read.
		yield return null;

		if(IsTargetVertical)
		{
			if(outputs["vertical"].GetHook() != null)
			   (outputs["vertical"] as TriggerHook).Fire();
			else
				Debug.Log(VERTICAL_TRIGGER_WARNING);
		}
		else 
		{
			if(outputs["other"].GetHook() != null)
			   (outputs["other"] as TriggerHook).Fire();
			else
				Debug.Log(NON_VERTICAL_TRIGGER_WARNING);
		}
	}
}
