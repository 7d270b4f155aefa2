using UnityEngine;

// Basic anchoring methods for an experience UI
public static class ExperienceUI
{

	/**
	 * Get the root object of the Experience UI; all child objects must be children of this object
	 */
	public static GameObject GetExperienceRoot()
	{
		return _GetExperienceRoot();
	}
	
	/**
 	 * Show the Experience UI
 	 */
    public static void ShowExperienceUI()
    {
        // Only toggles the UI through the manager; the elements already set are kept.
        _ShowExperienceUI();
    }

	/**
 	 * Hide the Experience UI
 	 */
    public static void HideExperienceUI()
    {
        _HideExperienceUI();
    }
	
	/**
	 * Clear the Experience UI; will clear the last set view
	 */
	public static void ClearExperienceUI() 
	{
		_ClearExperienceUI();
	}
	
	/**
 	 * Set the experience view elements; this will replace any elements in the Experience UI Root, and distribute the passed elements
 	 */
	public static void SetExperienceView(GameObject[] elements)
	{
		// Replaces what the root holds rather than appending; pass every element that should
		// remain.
		_SetExperienceView(elements);
	}
	
	// Return the Experience Root game object
    private static GameObject _GetExperienceRoot()
    {
        // Looked up by name on every call, so it returns null when no active object has this exact
        // name.
        return GameObject.Find("Experience UI Root");
    }	
	
	// Show the Experience UI
    private static void _ShowExperienceUI()
    {
		UIManager.SetExperienceUIEnabled(true);
    }

	// Hide the Experience UI
    private static void _HideExperienceUI()
    {
        UIManager.SetExperienceUIEnabled(false);
    }
	
	// Clear the Experience UI
    private static void _ClearExperienceUI()
    {
        // Clears the last view set through SetExperienceView.
        UIManager.ClearExperienceUI();
    }

	// Add the experience UI view
    private static void _SetExperienceView(GameObject[] elements)
    {
        UIManager.SetExperienceView(elements);
    }
}
