/*
 * Fires its "swipe" trigger for any swipe on the screen that matches the configured direction,
 * regardless of what was swiped. Activate registers the thresholds with a helper component on the
 * tree's game object, creating the helper if needed, and the helper then calls OnSwipe.
 */
using UnityEngine;

public class ScreenSwipeTriggerNode : BehaviorNode, iTriggerNode
{
	/// <summary>
	/// Has no initializer, so it stays 0 unless configured, unlike the other thresholds.
	/// </summary>
	public float maxDistance;
	public int numFingers = 1;
	public float minDistance = 1;
	public float minVelocity = 5;
	public float maxDeviation = 25;
    public NodeEnumTypes.SwipeDirection direction = NodeEnumTypes.SwipeDirection.All;

    public ScreenSwipeTriggerNode()
	{

	}

	protected override void SetupHooks()
	{
		base.SetupHooks();

		outputs.Add("swipe", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		outputs["swipe"].hookState = HookState.Required;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		base.Activate();
		
		// With no game object on the tree, registration is skipped and this node never fires.
		if(tree.gameObject == null)
		{	
			return;
		}
		
		// Looks for an existing helper first, so nodes on the same tree share one component.
		BehaviorNodeObjectHelper ObjectHelper = tree.gameObject.GetComponent<BehaviorNodeObjectHelper>();
		
		if(ObjectHelper == null) //See if the object has a detector
		{
			ObjectHelper = tree.gameObject.AddComponent<BehaviorNodeObjectHelper>();
		}
		
		if (ObjectHelper != null)
		{
			ObjectHelper.RegisterSwipe(numFingers, 
			                           minDistance, 
			                           maxDistance, 
			                           minVelocity, 
			                           maxDeviation, 
			                           OnSwipe);
		}
	}
	
	public void OnSwipe(SwipeGesture gesture)
	{
		if(!Alive)
		{
			return;
		}

        // All passes every swipe. Any other value requires each of its bits to be present in the
        // gesture's direction, and there is no check on which object was swiped.
        if (direction == NodeEnumTypes.SwipeDirection.All || (gesture.Direction & direction) == direction)
        {
           (outputs["swipe"] as TriggerHook).Fire();
        }
    }
}
