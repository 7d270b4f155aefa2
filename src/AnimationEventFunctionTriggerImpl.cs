using UnityEngine;
using Utilities;

/// <summary>
/// Animation event function trigger impl. Fires reactors when an animation event
/// calls FireEventFunction.
/// </summary>

public abstract class AnimationEventFunctionTriggerImpl : FireTriggerBase
{
	
	/// <summary>
    /// Fires the trigger. Make sure to set the animation event's function to this method.
    /// </summary>
    public void FireEventFunction()
    {
        // Gives animation events a public, parameterless method to call.
        Fire();
    }
}
