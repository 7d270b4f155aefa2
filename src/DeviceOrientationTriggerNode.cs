/*
 * Fires one trigger output per DeviceOrientation value whenever the device's reported orientation
 * changes. Orientations caches the enum values once, and SetupHooks adds an output named after
 * each of them. Update compares Input.deviceOrientation with the last value it saw and fires the
 * output of the new orientation.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Orientations
{
	public static DeviceOrientation[] deviceOrientations = (DeviceOrientation[])System.Enum.GetValues(typeof(DeviceOrientation));
}

public class DeviceOrientationTriggerNode : BehaviorNode, iTriggerNode 
{
	[JsonIgnore]
	DeviceOrientation previousOrientation;

	public DeviceOrientationTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		foreach(DeviceOrientation o in Orientations.deviceOrientations)
		{
			if(!outputs.ContainsKey(o.ToString()))
				outputs.Add(o.ToString(), new TriggerHook(this));
		}
	}

	public override void CheckRequirements()
	{
		foreach(NodeHookBase hook in outputs.Values)
		{
			hook.hookState = HookState.Required;
		}

		// Every output starts as Required. Once any output is hooked, every other output is set to
		// Enabled, so with two or more hooked outputs, each of them also ends up Enabled.
		foreach(NodeHookBase hook in outputs.Values)
		{
			if(hook.GetHook() != null)
			{
				foreach(NodeHookBase hook1 in outputs.Values)
				{
					if(hook1 == hook) continue;

					hook1.hookState = HookState.Enabled;
				}
			}
		}

		base.CheckRequirements();
	}

	public override void Update()
	{
		base.Update();

		DeviceOrientation currentOrientation = Input.deviceOrientation;
		// Outputs fire only on a change, not every frame. previousOrientation starts at the enum's
		// default value, so the first frame that reports any other orientation fires.
		if(currentOrientation != previousOrientation)
		{
			previousOrientation = currentOrientation;

			if(outputs[currentOrientation.ToString()] != null && outputs[currentOrientation.ToString()].GetHook() != null)
			{
				(outputs[currentOrientation.ToString()] as TriggerHook).Fire();
			}
			else
				Debug.Log(string.Format("Trigger for orientation {0} not hooked properly", currentOrientation.ToString()));
		}
	}

}
