/*
 * Swaps the RuntimeAnimatorController on a scene object found by name when fired. The lookup runs
 * on every Fire, so the target can appear or change between calls. Each missing piece (name,
 * controller, object or Animator) logs an error and leaves the scene unchanged.
 */
using System;
using UnityEngine;

public abstract class AnimatorControllerSetterReactorImpl : FireReactorBase
{
    public string referenceName;
    public RuntimeAnimatorController refController;
    private GameObject animatorObject;
    private Animator animatorComponent;

    public override void Fire()
    {
        if (String.IsNullOrEmpty(referenceName) || refController == null)
        {
            Debug.LogError("The reference name and/or the refController is null.");
            return;
        }

        // GameObject.Find returns only active objects. When several share the name, it returns one
        // of them.
        animatorObject = GameObject.Find(referenceName);

        if (animatorObject != null)
        {
            animatorComponent = animatorObject.GetComponent<Animator>();

            if (animatorComponent != null)
            {
                animatorComponent.runtimeAnimatorController = refController;
            }
            else
            {
                Debug.LogError("The game object: " + referenceName + " does not have an animator component.");
            }
        }
        else
        {
            Debug.LogError("No game object with " + referenceName + " name in the scene.");
        }


    }
}
