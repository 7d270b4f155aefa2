/*
 * Adds each scaled control value to the playback speed of every Animation state and of the
 * Animator, whichever of the two exist here.
 */
using System.Xml.XPath;
using System.Xml.Xsl;

using UnityEngine;

/// <summary>
/// Changes animation speed by the control value.
/// </summary>
public abstract class AnimationSpeedReactorImpl : ControlReactorBase
{
    private Animation animComponent;
    private Animator animator;
    public float multiplier = 1;
    void Awake()
    {
        Register();
        animComponent = GetComponent<Animation>();
        animator = GetComponent<Animator>();
    }

    public override void Control(float val)
    {
        // Changes build up across calls, so value 0.5 with multiplier 2 adds 1 each time, and
        // speed can go negative.
        float delta = val * multiplier;

        if (animComponent != null)
        {
            foreach (AnimationState a in animComponent)
            {
                a.speed = a.speed + delta;
            }
        }

        if (animator != null)
        {
            animator.speed = animator.speed + delta;
        }
    }
}
