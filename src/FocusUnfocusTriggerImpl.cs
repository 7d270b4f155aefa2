/*
 * Fires when a ray cast from the screen center starts landing on triggerObject, and fires
 * unfocusReactors when it moves off. Awake registers the behavior and makes sure a ScreenRaycaster
 * exists. Each UpdateBehavior casts from the center and sets the Focused property only when the
 * state changes. The property's setter then runs Focus or Unfocus once per transition.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FocusUnfocusTriggerImpl : FireTriggerBase
{
    public List<FireReactorBase> unfocusReactors = new List<FireReactorBase>();

    public GameObject triggerObject;

    private ScreenRaycaster screenRaycaster;
    
    private Vector2 screenCenter;
    
    private bool focused;

    protected FocusUnfocusTriggerImpl()
    {
    }

    private bool Focused
    {
        get
        {
            return focused;
        }

        set
        {
            focused = value;

            if (value)
            {
                Focus();
            }
            else
            {
                Unfocus();
            }
        }
    }

    //---------------------------------------------------------------------
    // Behavior Interface

    private void Awake()
    {
        Register();

        // Initializing screen raycaster
        screenRaycaster = GetComponent<ScreenRaycaster>();

        if (screenRaycaster == null)
        {
            screenRaycaster = gameObject.AddComponent<ScreenRaycaster>();
        }

        // Computed once here from the screen size at Awake; later resolution changes don't move
        // it.
        screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        // Testing raycast against object
        ScreenRaycastData hitTest = new ScreenRaycastData();
        screenRaycaster.Raycast(screenCenter, out hitTest);

        if (!Focused)
        {
            if (hitTest.GameObject != null && hitTest.GameObject == triggerObject)
            {
                Focused = true;
            }
        }
        else
        {
            if (hitTest.GameObject == null || hitTest.GameObject != triggerObject)
            {
                Focused = false;
            }
        }
    }

    private void Focus()
    {
        Fire();
    }

    private void Unfocus()
    {
        // When exclusive is set and SetExclusiveTrigger returns false, the unfocus reactors are
        // skipped, though focused is already false.
        if (exclusive && !SetExclusiveTrigger())
        {
            return;
        }

        foreach (FireReactorBase reactor in unfocusReactors)
        {
            reactor.Fire();
        }
    }
}
