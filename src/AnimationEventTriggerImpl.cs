using UnityEngine;

/// <summary>
/// Animation event trigger impl. Used to trigger reactors following an animation finishing.
/// </summary>
[RequireComponent(typeof(Animation))]

public abstract class AnimationEventTriggerImpl : FireTriggerBase
{
	public enum TimeType
	{
		Standard,
		Normalized,
	}
	
	/// <summary>
	/// Default is Standard, other option is normalized time which is only valid 0 - 1.
	/// </summary>
	[HideInInspector]
	public TimeType selectedTimeMethod = TimeType.Standard;
	
	/// <summary>
	/// The animation clip.
	/// </summary>
	[HideInInspector]
	public AnimationClip animationClip;

	/// <summary>
	/// The time of the trigger. Disregards special times like -1 which is supposed to mimic the end of the anim.
	/// </summary>
	[HideInInspector]
	public float time = 1f;
	
	/// <summary>
	/// The animation event to call FinishedAnimation. Event is set in start, when all components are initialized
	/// </summary>
    private AnimationEvent animStopEvent = new AnimationEvent();
	
	/// <summary>
	/// Sets the end event to call FinishedAnimation after the animation stops playing
	/// </summary>
    private void Start()
	{
		SetEndEvent();
	}
	
	/// <summary>
	/// Sets the end event.
	/// </summary>
	private void SetEndEvent()
	{
		if(gameObject.GetComponent<Animation>() != null)
		{
		    //sets the string to call once the animation is finished
		    animStopEvent.functionName = "FinishedAnimation";
		    // Every trigger on an object receives events from every clip; the instance id lets
		    // each one react only to its own event.
		    animStopEvent.intParameter = GetInstanceID();
			
			CheckTimeMethod();
			
			Log(GetType().ToString()+" [ "+GetInstanceID().ToString()+" ]- Event Time Location: "+time);
			
		    // add the event to this animation clip
		    animationClip.AddEvent(animStopEvent);
		}
		else
		{
			Log(GetType().ToString()+" [ "+GetInstanceID().ToString()+" ]- Animation Component not found.. "+time);
		}
	}
	
	/// <summary>
	/// If a normalized time is specified, it translates from normalized to time
	/// </summary>
	private void CheckTimeMethod()
	{
		//also double checks for negatives
		time = Mathf.Abs(time);
		
		if(selectedTimeMethod == TimeType.Standard)
		{
			animStopEvent.time = time;
		}
		else if(selectedTimeMethod == TimeType.Normalized)
		{
			// A normalized time of 0.5 on a 4 second clip places the event at 2 seconds.
			animStopEvent.time = time * animationClip.length;
		}
	}

	/// <summary>
	/// Finisheds the animation event method. Checks instance id first to make sure this belongs to this behavior. If it does, it fires the trigger.
	/// </summary>
	/// <param name="instanceID">The instance identifier of the behavior.</param>
	private void FinishedAnimation(int instanceID)
	{
		// Events added by other instances of this trigger also arrive here and are ignored.
		if(instanceID == GetInstanceID())
		{
			Log(GetType().ToString()+" [ "+GetInstanceID().ToString()+" ]- Animation Finished.");
			Fire();
		}
	}
	
}
