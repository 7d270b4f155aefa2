/*
 * Schedules an animation event on a clip and fires the "react" output when that event reaches this
 * node. On activation it reads the target object, clip and time from its three inputs and finds or
 * adds an AnimationHelper on the object. If the object has an Animation component, it converts the
 * time and registers AnimationTriggered with the helper under the node's name. The callback
 * compares the name it gets back with its own, so "react" fires only for this node's event.
 */
using UnityEngine;
using Newtonsoft.Json;

public class AnimationEventTriggerNode : BehaviorNode, iTriggerNode
{
	[JsonIgnore]
	const string ANIMATION_TRIGGERED   = "AnimationTriggered";

	[JsonIgnore]
	const string MESSAGE_SET_TIME      = "[{0}]- Event Time Location: {1}";

	[JsonIgnore]
	const string MESSAGE_TRIGGERED     = "[{0}]- Animation Triggered Reactors.";

	[JsonIgnore]
	const string ERROR                 = "[{0}]- Animation Component not found.. {1}";

	public enum TimeType
	{
		Standard,
		Normalized,
	}

	[JsonIgnore]
	AnimationEvent animEvent           = new AnimationEvent();

	[JsonIgnore]
	AnimationClip animationClip        = null;

	[JsonIgnore]
	GameObject gameObject              = null;

	[JsonIgnore]
	float time                         = 0;

	[JsonIgnore]
	AnimationHelper animHelper         = null;
	/// <summary>
	/// Chooses how the "float" input is read: Standard treats it as seconds into the clip,
	/// Normalized as a fraction of the clip's length.
	/// </summary>
	public TimeType selectedTimeMethod;

	public AnimationEventTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		// Inputs
		inputs.Add("object", new ObjectInHook(this));
		inputs.Add("anim", new AnimationClipInHook(this));
		inputs.Add("float", new FloatInHook(this));

		// Outputs    
		outputs.Add("react", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState          			= HookState.Required;
		inputs["anim"].hookState            			= HookState.Required;
		inputs["float"].hookState           			= HookState.Required;
		outputs["react"].hookState          			= HookState.Required;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		base.Activate();

		// setValues must run first, because SetEndEvent reads gameObject, animationClip, time and
		// animHelper from it.
		setValues();
		SetEndEvent();
	}

	void setValues()
	{
		gameObject                       				= (inputs["object"] as ObjectInHook).GetObject();
		animationClip                    				= (inputs["anim"] as AnimationClipInHook).GetAnimationClip();
		time                             				= (inputs["float"] as FloatInHook).GetValue();
		// An AnimationHelper already on the object is reused, so nodes that target the same object
		// register with the same helper.
		animHelper                       				= gameObject.GetComponent<AnimationHelper>();
		if(animHelper == null)
			animHelper                    				= gameObject.AddComponent<AnimationHelper>();
	}

	//Created an AnimationHelper and passed the proper methods to fire the trigger event
	void SetEndEvent()
	{
		if(gameObject.GetComponent<Animation>() != null)
		{
			CheckTimeMethod();
			
			Debug.Log(string.Format(MESSAGE_SET_TIME, GetNodeName(), time.ToString()));

			animHelper.AddAnimationEvent(animationClip, time, AnimationTriggered, GetNodeName());
		}
		else
		{
			Debug.LogError(string.Format(ERROR, GetNodeName(), time.ToString()));
		}
	}

	//Checks to see if Time is normalized, in which case it is 
	//formated compared to the running time of the chosen 
	//animation clip.
	private void CheckTimeMethod()
	{
		// The sign is dropped first. A Normalized value of -0.5 on a 4-second clip becomes 0.5 * 4
		// = 2 seconds, and a Standard value of -1.5 becomes 1.5 seconds.
		time = Mathf.Abs(time);

		if(selectedTimeMethod == TimeType.Normalized)
		{
			time = time * animationClip.length;
		}
	}

	//The delegate called by the AnimationHelper to Trigger the events
	void AnimationTriggered(string nodeName)
	{
		// The helper hands back the name given at registration, and events carrying another node's
		// name are ignored here.
		if(nodeName == GetNodeName())
		{
			Debug.Log(string.Format(MESSAGE_TRIGGERED, GetNodeName()));
			(outputs["react"] as TriggerHook).Fire();
		}
	}

}
