/*
 * Plays, pauses and stops an AudioSource on the node's Object from three triggers, and reports
 * through "isPlaying" whether it is playing. Every reactor and the getter first require a non-null
 * Object and a connected "object" input. They then fetch the object's AudioSource, or add one if
 * it has none.
 */
using UnityEngine;
using Newtonsoft.Json;

public class AudioSourceNode : BehaviorNode, iReactorNode {



	public AudioSourceNode() {}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		inputs.Add("play", new ReactorHook(this, ReactPlay));
		inputs.Add("pause", new ReactorHook(this, ReactPause));
		inputs.Add("stop", new ReactorHook(this, ReactStop));
		inputs.Add("object", new ObjectInHook(this, false));
		outputs.Add("isPlaying", new BoolOutHook(this, GetIsPlaying));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState = HookState.Required;
		inputs["play"].hookState = HookState.Required;
		// Pause and the isPlaying output are only Enabled, unlike play and stop.
		inputs["pause"].hookState = HookState.Enabled;
		inputs["stop"].hookState = HookState.Required;
		outputs["isPlaying"].hookState = HookState.Enabled;
		base.CheckRequirements();
	}

	private AudioSource GetOrCreateAudioSource()
	{
		// The component is created on first use, so the first call of any reactor, or of
		// GetIsPlaying, adds it to the object.
		AudioSource theAudioSource = Object.GetComponent<AudioSource>();

		if(theAudioSource == null)
		{
			theAudioSource = Object.AddComponent<AudioSource> ();
		}
		return theAudioSource;
	}

	public void ReactPlay(NodeHookBase trigger, NodeHookBase hook)
	{
		if (Object != null && inputs ["object"].GetHook() != null)
		{			
			AudioSource theAS  = GetOrCreateAudioSource ();
			theAS.Play ();
		}
	}

	public void ReactPause(NodeHookBase trigger, NodeHookBase hook)
	{
		if (Object != null && inputs ["object"].GetHook() != null)
		{			
			AudioSource theAS  = GetOrCreateAudioSource ();
			theAS.Pause ();
		}
	}

	public void ReactStop(NodeHookBase trigger, NodeHookBase hook)
	{
		if (Object != null && inputs ["object"].GetHook() != null)
		{			
			AudioSource theAS  = GetOrCreateAudioSource ();
			theAS.Stop ();
		}
	}

	public bool GetIsPlaying(NodeHookBase hook)
	{
		if (Object != null && inputs ["object"].GetHook() != null)
		{			
			AudioSource theAS  = GetOrCreateAudioSource ();
			return theAS.isPlaying;
		}
		// No object or no connection reads as not playing.
		return false;
	}
}
