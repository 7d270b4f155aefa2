/*
 * Uses each control value as a step through one animation clip. Awake caches the Animation
 * component, and Control moves the clip's normalized time by the scaled value while holding its
 * speed at zero between calls.
 */
using System.Xml.XPath;
using System.Xml.Xsl;

using UnityEngine;

/// <summary>
/// Scrubs an animation clip by the control value.
/// </summary>
public abstract class AnimationScrubReactorImpl : ControlReactorBase
{
    public AnimationClip clip;
    private Animation animComponent;
    public float multiplier = 1;
    void Awake()
    {
        Register();
        animComponent = GetComponent<Animation>();
    }

    /// <summary>
    /// Does nothing when no Animation component was found on this object.
    /// </summary>
    public override void Control(float val)
    {
        float delta = val * multiplier;
        if (animComponent != null)
        {
            if (!animComponent.IsPlaying(clip.name))
            {
                animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
                animComponent.cullingType = AnimationCullingType.AlwaysAnimate;
                animComponent.Play(clip.name);
            }
            animComponent[clip.name].speed = 0;

            float normalizedTime = animComponent[clip.name].normalizedTime;
            normalizedTime += delta;
            if (normalizedTime < 0)
            {
                normalizedTime = 0;
            }
            // The result is clamped to the range 0 to 1, so a time of 0.9 plus a value of 0.2 with
            // multiplier 1 gives 1.1, stored as 1.
            if (normalizedTime > 1.0f)
            {
                normalizedTime = 1.0f;
            }
            animComponent[clip.name].normalizedTime = normalizedTime;
        }
    }
}
