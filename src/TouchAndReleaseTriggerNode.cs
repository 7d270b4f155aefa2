/*
 * Fires "touch" when a finger goes down on the object linked to the required "object" input, and
 * "release" when a finger lifts from that object after being held long enough. Unlike the screen
 * version, the finger detectors are registered on that object itself. Both callbacks compare the
 * event's selection with Object, and touchActive requires a matching down before any release.
 */
using UnityEngine;

public class TouchAndReleaseTriggerNode : BehaviorNode, iTriggerNode
{
    public float minimumHoldTime;
    /// <summary>
    /// Set on a matching finger down and not cleared by the code shown.
    /// </summary>
    bool touchActive;

	public TouchAndReleaseTriggerNode()
	{

	}

	protected override void SetupHooks()
	{
		base.SetupHooks();

        AddObjectInHook();
		outputs.Add("touch", new TriggerHook(this));
        outputs.Add("release", new TriggerHook(this));
        // The object requirement is set here during setup rather than in CheckRequirements, which
        // only adjusts the two outputs.
        inputs["object"].hookState = HookState.Required;
	}

	public override void CheckRequirements()
	{
		outputs["touch"].hookState = HookState.Required;
        outputs["release"].hookState = HookState.Required;

        // Linking either output makes the other optional, so the node can serve as a touch-only or
        // release-only trigger.
        if (outputs["touch"].GetHook() != null)
        {
            outputs["release"].hookState = HookState.Enabled;
        }
        else if (outputs["release"].GetHook() != null)
        {
            outputs["touch"].hookState = HookState.Enabled;
        }
		
		base.CheckRequirements();
	}

    protected override void Activate()
    {
        // If no object is linked at activation, no detectors are registered and neither output can
        // fire.
        if (Object == null)
        {
            return;
        }

        // Reuses a helper already on the target, so several nodes watching the same object share
        // one component.
        BehaviorNodeObjectHelper ObjectHelper = Object.GetComponent<BehaviorNodeObjectHelper>();

        if(ObjectHelper == null) //See if the object has a detector
        {
            ObjectHelper = Object.AddComponent<BehaviorNodeObjectHelper>();
        }

		if(ObjectHelper != null)
		{
        	ObjectHelper.RegisterFingerDetectors(
				OnFingerDown,
				OnFingerUp
        	);
		}
    }

    public void OnFingerDown(FingerDownEvent e)
    {
		if(!Alive)
		{
			return;
		}

        if (Object == e.Selection)
        {
            touchActive = true;
            (outputs["touch"] as TriggerHook).Fire();
        }
    }

    public void OnFingerUp(FingerUpEvent e)
    {
		if(!Alive)
		{
			return;
		}

        // All three conditions must hold. For example, with minimumHoldTime 1, lifting off the
        // target after 0.4 seconds fires nothing.
        if (Object == e.Selection && touchActive && e.TimeHeldDown >= minimumHoldTime)
        {
            (outputs["release"] as TriggerHook).Fire();
        }
    }
}
