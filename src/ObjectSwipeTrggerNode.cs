/*
 * Fires its "swipe" trigger when a swipe that passes the direction filter lands on the object
 * linked to the required "object" input. Activate registers swipe thresholds with a helper
 * component on the tree's game object, adding the helper if it is missing. That helper calls
 * OnSwipe, which filters each gesture by direction and by selection.
 */
using UnityEngine;


public class ObjectSwipeTrggerNode : BehaviorNode, iTriggerNode
{
	/// <summary>
	/// Unlike the other thresholds, this one has no initializer, so it is 0 unless set.
	/// </summary>
	public float maxDistance;
	public int numFingers = 1;
	public float minDistance = 1;
	public float minVelocity = 5;
	public float maxDeviation = 25;
    public NodeEnumTypes.SwipeDirection direction = NodeEnumTypes.SwipeDirection.All;

    public ObjectSwipeTrggerNode()
    {

    }

	protected override void SetupHooks()
	{
		base.SetupHooks();

        AddObjectInHook();
		outputs.Add("swipe", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
        inputs["object"].hookState = HookState.Required;
		outputs["swipe"].hookState = HookState.Required;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		base.Activate();

		// With no game object on the tree there is nowhere to attach the helper, so the node never
		// receives swipes.
		if(tree.gameObject == null)
		{	
			return;
		}
		
		// Reuses an existing helper when present, so several nodes on one tree share the same
		// component instead of stacking duplicates.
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

        // All accepts any direction. Otherwise every bit set in direction must also be set in the
        // gesture's direction.
        if (direction == NodeEnumTypes.SwipeDirection.All || (gesture.Direction & direction) == direction)
        {
            // The helper sits on the tree's object, not on the target, so matching the gesture's
            // selection against Object is what limits firing to swipes on the target.
            if (Object != null && gesture.Selection == Object)
            {
                (outputs["swipe"] as TriggerHook).Fire();
            }
        }
	}


}
