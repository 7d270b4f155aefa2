using UnityEngine;
using Utilities;

/// <summary>
/// This trigger is used to launch a behavior when a chapter is loaded.
/// NOTE: It must be attached to the scene camera.
/// </summary>

public abstract class ChapterReadyTriggerImpl : FireTriggerBase, iExperienceHandlerSubscriber
{
    #region Public Variables
    public int chapter = 1;
    #endregion
    
    private bool fired = false;
    private ExperienceHandler handler;
    
    public void SetExperienceHandler(object obj)
    {
        SetExperienceHandlerInternal(obj);
    }
    
    private void SetExperienceHandlerInternal(object obj)
    {
        handler = obj as ExperienceHandler;
    }
    
    /// <summary>
    /// Each activation clears the fired flag so the trigger can fire again, and it checks at once.
    /// </summary>
    protected override void ActivateBehavior()
    {
        fired = false;
        
        Check();
    }
    
    public override void UpdateBehavior()
    {
        // Once fired, polling stops until the next activation.
        if(fired == true)
            return;
        
        Check();
    }
    
    public void Check()
    {
        if (handler == null)
        {
            Debug.LogWarning("handler is null in ChapterReadyTrigger");
            return;
        }
        
        // chapter counts from 1 here, but the handler is asked with a zero-based index, so chapter
        // 1 checks index 0.
        if (handler.IsChapterReady(chapter-1))
        {
            Fire();
            // The flag is set after Fire, so checks inside a reactor's Fire still see it unset.
            fired = true;
        }
    }
}
