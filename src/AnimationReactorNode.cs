/*
 * Drives a Unity Animation component from graph triggers. Activate caches the component from the
 * connected object and the clip from the "anim" input. Play, stop and rewind then act on that
 * clip's state, which is looked up by the clip's name. Play and Rewind first apply the speed and
 * normalized time: they take each value from its input when that input is connected, and otherwise
 * reuse the last value. The outputs report the state's enabled flag and its normalized time, and
 * give false and 0 while the component or the clip is missing.
 */
using UnityEngine;
using Newtonsoft.Json;

public class AnimationReactorNode : BehaviorNode, iReactorNode {

	[JsonIgnore]
	private const string ERROR_OBJECT = "Missing Object!";

	[JsonIgnore]
	private const string ERROR_ANIMATION = "Missing Animation Clip!";

	[JsonIgnore]
	private const string ERROR_COMPONENT = "Missing Animation Component or Animation Clip!";

	[JsonIgnore]
	private AnimationClip animClip;

	[JsonIgnore]
	private Animation animComponent;

	/// <summary>
	/// Kept between calls. When the "normalizedTime" input is unhooked, the last value read is
	/// applied again, starting from 0.
	/// </summary>
	[JsonIgnore]
	private float normalizedTime = 0f;

	/// <summary>
	/// Follows the same rule as normalizedTime and starts at 1, the normal playback speed.
	/// </summary>
	[JsonIgnore]
    private float speed = 1f;

    public AnimationReactorNode() {}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		AddObjectInHook();
		inputs.Add("anim", new AnimationClipInHook(this));
		inputs.Add("play", new ReactorHook(this, Play));
		inputs.Add("stop", new ReactorHook(this, Stop));
		inputs.Add("rewind", new ReactorHook(this, Rewind));
		inputs.Add("speed", new FloatInHook(this));
		inputs.Add("normalizedTime", new FloatInHook(this));
		outputs.Add("isPlaying", new BoolOutHook(this, GetIsPlaying));
		outputs.Add("normalizedTime", new FloatOutHook(this, GetNormalizedTime));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState = HookState.Required;
		inputs["anim"].hookState = HookState.Required;
		inputs["play"].hookState = HookState.Required;
		inputs["stop"].hookState = HookState.Required;
		inputs["rewind"].hookState = HookState.Required;

		// The three triggers start as Required, and connecting any one of them drops the other two
		// to Enabled. For example, with only "stop" hooked, play and rewind become Enabled and
		// stop stays Required.
		if (inputs["play"].GetHook() != null)
		{		
			inputs["stop"].hookState = HookState.Enabled;
			inputs["rewind"].hookState = HookState.Enabled;
		}
		if (inputs["stop"].GetHook() != null)
		{		
			inputs["play"].hookState = HookState.Enabled;
			inputs["rewind"].hookState = HookState.Enabled;
		}
		if (inputs["rewind"].GetHook() != null)
		{		
			inputs["stop"].hookState = HookState.Enabled;
			inputs["play"].hookState = HookState.Enabled;
		}

		base.CheckRequirements();
	}
	
	protected override void Activate()
	{
		base.Activate();
		if (inputs["object"].GetHook() != null)
		{		
			// GetComponent gives null when the object has no Animation, and Play, Stop and Rewind
			// then log ERROR_COMPONENT.
			animComponent = (inputs["object"] as ObjectInHook).GetObject().GetComponent<Animation>();
		}
		else
		{
			Debug.LogError(ERROR_OBJECT);
		}

		if (inputs["anim"].GetHook() != null)
		{		
			animClip = (inputs["anim"] as AnimationClipInHook).GetAnimationClip();
		}
		else
		{
			Debug.LogError(ERROR_ANIMATION);
		}
	}

	private void Play(NodeHookBase trigger, NodeHookBase hook)
	{
		if (animComponent !=null && animClip !=null)
		{
			// Speed and time are written onto the state before playback starts.
			SetSpeed();
			SetNormalizedTime();
			animComponent.Play(animClip.name);
		}
		else
		{
			Debug.LogError(ERROR_COMPONENT);
		}
	}

	private void Stop(NodeHookBase trigger, NodeHookBase hook)
	{
		if (animComponent !=null && animClip !=null)
		{
			animComponent.Stop(animClip.name);
		}
		else
		{
			Debug.LogError(ERROR_COMPONENT);
		}
	}

	private void Rewind(NodeHookBase trigger, NodeHookBase hook)
	{
		if (animComponent !=null && animClip !=null)
		{
			SetSpeed();
			SetNormalizedTime();
			animComponent.Rewind(animClip.name);
		}
		else
		{
			Debug.LogError(ERROR_COMPONENT);
		}
	}

	private void SetNormalizedTime()
	{
		if (animComponent !=null && animClip !=null)
		{
			if(inputs["normalizedTime"].GetHook() != null)
			{
				normalizedTime = (inputs["normalizedTime"] as FloatInHook).GetValue();
			}
			animComponent[animClip.name].normalizedTime = normalizedTime;
		}
	}

	private void SetSpeed()
	{
		if (animComponent !=null && animClip !=null)
		{
			if(inputs["speed"].GetHook() != null)
			{
				speed = (inputs["speed"] as FloatInHook).GetValue();
			}
			animComponent[animClip.name].speed = speed;
		}
	}
	
	public bool GetIsPlaying(NodeHookBase hook)
	{
		if (animComponent != null && animClip != null)
		{
			// The state's enabled flag serves as the playing indicator.
			return animComponent[animClip.name].enabled;
		}
		
		return false;
	}
	
	public float GetNormalizedTime (NodeHookBase hook)
	{	
		if (animComponent != null && animClip != null)
		{
			return animComponent [animClip.name].normalizedTime;
		}
		return 0f;
	}
}
