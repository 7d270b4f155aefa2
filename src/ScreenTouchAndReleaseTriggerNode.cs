/*
 * Fires "touch" when a finger goes down anywhere on the screen and "release" when a finger lifts
 * after being held long enough. Activate hooks OnFingerDown and OnFingerUp into a helper on the
 * tree's game object. The touchActive flag links the two calls, so a release can fire only after a
 * down has been seen while the node was alive.
 */
using UnityEngine;

public class ScreenTouchAndReleaseTriggerNode : BehaviorNode, iTriggerNode
{
    /// <summary>
    /// Minimum seconds a finger must be held before lifting it counts as a release. It defaults to
    /// 0, so any lift qualifies.
    /// </summary>
    public float minimumHoldTime;
    /// <summary>
    /// Set by OnFingerDown and not cleared by the code here, so after the first touch it stays
    /// true.
    /// </summary>
    bool touchActive;

	public ScreenTouchAndReleaseTriggerNode()
	{

	}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		
		outputs.Add("touch", new TriggerHook(this));
        outputs.Add("release", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		outputs["touch"].hookState = HookState.Required;
        outputs["release"].hookState = HookState.Required;

        // Both outputs start required, but once either one is linked the other becomes optional,
        // so a node can be used for touch only or release only.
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
        // Without a tree game object there is nothing to attach the detectors to, and both events
        // stay silent.
        if (tree.gameObject == null)
        {
            return;
        }

        BehaviorNodeObjectHelper ObjectHelper = tree.gameObject.GetComponent<BehaviorNodeObjectHelper>();

        if(ObjectHelper == null) //See if the object has a detector
        {
            ObjectHelper = tree.gameObject.AddComponent<BehaviorNodeObjectHelper>();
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

        touchActive = true;
        (outputs["touch"] as TriggerHook).Fire();
    }

    public void OnFingerUp(FingerUpEvent e)
    {	
		if(!Alive)
		{
			return;
		}

        // Example: with minimumHoldTime 0.5, a finger held 0.3 seconds produces no release, while
        // one held 0.6 seconds fires it.
        if (touchActive && e.TimeHeldDown >= minimumHoldTime)
        {
            (outputs["release"] as TriggerHook).Fire();
        }
    }
}
