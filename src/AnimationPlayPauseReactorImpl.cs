/*
 * Toggles a legacy Animation clip between playing and paused each time it is fired, using the
 * Animation component cached in Awake. The clip's speed before pausing is kept in playSpeed so the
 * next Fire can restore it.
 */
using UnityEngine;

public abstract class AnimationPlayPauseReactorImpl : FireReactorBase
{

    public AnimationClip clip;
    Animation animComponent;
    float playSpeed;

    void Awake()
    {
        Register();
        animComponent = GetComponent<Animation>();
    }

    public override void Fire()
    {
        // normal animation
        if (animComponent != null)
        {
            if (clip != null)
            {
                animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
                animComponent.cullingType = AnimationCullingType.AlwaysAnimate;

                // Three states. If the clip is not playing, it is started and its speed recorded.
                // If it is playing at a nonzero speed, that speed is saved and set to 0. If it is
                // playing at speed 0, the saved speed is restored. For example, speed 1 goes to 0
                // and then back to 1.
                if (!animComponent.IsPlaying(clip.name))
                {
                    animComponent.Play(clip.name);
                    playSpeed = animComponent[clip.name].speed;
                }
                else if (animComponent[clip.name].speed != 0)
                {
                    playSpeed = animComponent[clip.name].speed;
                    animComponent[clip.name].speed = 0;
                }
                else
                {
                    animComponent[clip.name].speed = playSpeed;
                }
            }
        }
        else
        {
            Debug.LogError("No animation component on " + gameObject.name);
        }
    }
}
