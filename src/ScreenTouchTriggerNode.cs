/*
 * Fires its "touch" trigger when the screen is tapped with the configured finger and tap counts,
 * anywhere on the screen. Activate registers the tap with a helper component on the tree's game
 * object, creating the helper when none exists.
 */
using UnityEngine;

public class ScreenTouchTriggerNode : BehaviorNode, iTriggerNode
{
    public int numTaps = 1; //1 = SingleTap, 2 = DoubleTap, 3 = TripleTap, etc
    public int numFingers = 1;

	public ScreenTouchTriggerNode()
	{

	}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		
		outputs.Add("touch", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		outputs["touch"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}

    protected override void Activate()
    {
        // If the tree has no game object, no tap is registered and the trigger never fires.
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
        	// The helper receives both counts. OnTap ignores the tapped object, so any qualifying
        	// tap fires.
        	ObjectHelper.RegisterTap(numFingers, numTaps, OnTap);
		}
    }

    public void OnTap(GameObject triggerObject)
    {
		// Taps arriving while the node is not Alive are dropped.
		if(!Alive)
		{
			return;
		}

        (outputs["touch"] as TriggerHook).Fire();
    }
}
