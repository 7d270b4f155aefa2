/*
 * Publishes the latest pinch amount as a float output instead of firing a trigger. Activate
 * registers pinch detection with a helper on the tree's game object, OnPinch stores each gesture's
 * delta, and GetDelta scales that delta whenever it is read.
 */
using UnityEngine;

public class ScreenPinchTriggerNode : BehaviorNode, iTriggerNode
{
    /// <summary>
    /// Keeps the last received delta and is never cleared here, so reads between pinches return the
    /// previous value.
    /// </summary>
    float delta;

    public float minDOT = -0.7f;
    public float minDistance = 5;
    public float speed = 1;

    public ScreenPinchTriggerNode()
	{

	}

	protected override void SetupHooks()
	{
		base.SetupHooks();

        outputs.Add("delta", new FloatOutHook(this, GetDelta));
	}

	public override void CheckRequirements()
	{
        outputs["delta"].hookState = HookState.Required;

		base.CheckRequirements();
	}
    
	protected override void Activate()
	{
		base.Activate();
		
		if(tree.gameObject == null)
		{	
			return;
		}
		
		BehaviorNodeObjectHelper ObjectHelper = tree.gameObject.GetComponent<BehaviorNodeObjectHelper>();
		
		if(ObjectHelper == null) //See if the object has a detector
		{
			ObjectHelper = tree.gameObject.AddComponent<BehaviorNodeObjectHelper>();
		}
		
		if (ObjectHelper != null)
		{
			ObjectHelper.RegisterPinch(minDOT, minDistance, OnPinch);
		}
	}
	
	public void OnPinch(PinchGesture gesture)
	{
		// Gestures that arrive while the node is not Alive are ignored, so delta keeps its older
		// value.
		if(!Alive)
		{
			return;
		}

        delta = gesture.Delta;
	}

    public float GetDelta(NodeHookBase hook)
    {
        // Scales the raw delta down by 100 and then by speed. For example, a delta of 50 with
        // speed 2 gives 50 / 100 * 2 = 1.
        return delta/100*speed; //dividing so that it doesn't go so fast.
    }
}
