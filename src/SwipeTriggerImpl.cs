/*
 * Fires when a swipe in one of the chosen directions is recognized, optionally only on
 * triggerObject. Awake registers the behavior and reuses or adds a ScreenRaycaster, setting its
 * camera only when one had to be added. It always adds a new SwipeRecognizer, configured from the
 * public fields with distances in pixels. OnSwipe ignores swipes while Alive is false and tests
 * gesture.Direction against the direction flags.
 */
using UnityEngine;
using System;

public abstract class SwipeTriggerImpl : FireTriggerBase
{
    public float maxDistance;

    public GameObject triggerObject;
    public int numFingers = 1;
    public float minDistance = 1f;
    public float minVelocity = 100;
    public float maxDeviation = 25;
    [Flags]
    public enum SwipeDirection
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8,
        UpperLeftDiagonal = 16,
        UpperRightDiagonal = 32,
        LowerRightDiagonal = 64,
        LowerLeftDiagonal = 128,
        None = 0,
        /// <summary>
        /// Composite values are ORs of the single bits: Vertical 12 is Up 4 plus Down 8, and
        /// Horizontal 3 is Right plus Left. With Horizontal, a Left swipe gives 2 &amp; 3 = 2 and
        /// passes, while an Up swipe gives 4 &amp; 3 = 0 and fails.
        /// </summary>
        Vertical = 12,
        Horizontal = 3,
        Cross = 15,
        UpperDiagonals = 48,
        LowerDiagonals = 192,
        Diagonals = 240,
        All = 255,
    }
    public SwipeDirection direction = SwipeDirection.All;

    protected SwipeTriggerImpl()
    {
    }

    void Awake()
    {
        Register();

        // Initializing screen raycaaster
        ScreenRaycaster raycaster = GetComponent<ScreenRaycaster>();

        if (raycaster == null)
        {
            raycaster = gameObject.AddComponent<ScreenRaycaster>();
            SetRaycasterCamera();
        }

        // Initializing swipe gesture
        SwipeRecognizer swipeRecognizer = gameObject.AddComponent<SwipeRecognizer>();

        swipeRecognizer.RequiredFingerCount = numFingers;
        swipeRecognizer.Raycaster = raycaster;
        swipeRecognizer.MinDistance = minDistance;
        swipeRecognizer.MaxDistance = maxDistance;
        swipeRecognizer.MinVelocity = minVelocity;
        swipeRecognizer.MaxDeviation = maxDeviation;
        swipeRecognizer.DistanceUnit = DistanceUnit.Pixels;
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        if (Alive == false)
        {
            return;
        }

        // Passes when the gesture's direction is one of the directions set; All passes any swipe.
        if( direction == SwipeDirection.All || ((int)gesture.Direction & (int)direction) != 0)
        {
            // Check target of trigger
            if( triggerObject == null || gesture.Selection == triggerObject)
            {
                Fire();
            }
        }
    }
}
