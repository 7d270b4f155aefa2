/*
 * Fires its "touch" trigger when the object linked to the required "object" input is tapped with
 * the configured finger and tap counts. Activate registers the tap with a helper on the tree's
 * game object. OnTap then compares the tapped object with Object, so only taps on that object
 * fire.
 */
using UnityEngine;

public class TouchTriggerNode : BehaviorNode, iTriggerNode
{
    public int numTaps = 1; //1 = SingleTap, 2 = DoubleTap, 3 = TripleTap, etc
    public int numFingers = 1;

	public TouchTriggerNode()
	{

	}

	protected override void SetupHooks()
	{
		base.SetupHooks();

        AddObjectInHook();
		outputs.Add("touch", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
        inputs["object"].hookState = HookState.Required;
		outputs["touch"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}

    protected override void Activate()
    {
        // Without a tree game object the tap is never registered, so the trigger never fires.
        if (tree.gameObject == null)
        {
            return;
        }

        // Reuses an existing helper component when one is present, adding it only when absent.
        BehaviorNodeObjectHelper ObjectHelper = tree.gameObject.GetComponent<BehaviorNodeObjectHelper>();

        if(ObjectHelper == null) //See if the object has a detector
        {
            ObjectHelper = tree.gameObject.AddComponent<BehaviorNodeObjectHelper>();
        }
		
		if(ObjectHelper != null)
		{
        	// The finger and tap counts are passed to the helper, which decides what counts as a
        	// qualifying tap.
        	ObjectHelper.RegisterTap(numFingers, numTaps, OnTap);
		}
    }

    public void OnTap(GameObject triggerObject)
    {
		if(!Alive)
		{
			return;
		}

        // The helper is registered on the tree's object rather than the target, so this comparison
        // is what restricts firing to taps on Object. With no object linked, nothing fires.
        if (Object != null && Object == triggerObject)
        {
            (outputs["touch"] as TriggerHook).Fire();
        }
    }
}
