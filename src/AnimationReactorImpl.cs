/*
 * Applies one of three commands to a legacy Animation clip when fired: stop every clip, pause the
 * clip by setting its speed to 0, or play it at the configured speed. stop takes precedence over
 * pause. The component is looked up once in Awake, which also registers the reactor, so Fire
 * relies on Awake having run.
 */
using UnityEngine;

public abstract class AnimationReactorImpl : FireReactorBase
{

    public AnimationClip clip;
    public float speed;
    public bool stop;
    public bool pause;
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
            // A missing clip passes this check only when stop is set, so the pause and play
            // branches below always have a clip to read.
            if (clip != null || stop == true)
            {
                animComponent.cullingType = AnimationCullingType.BasedOnRenderers;
                animComponent.cullingType = AnimationCullingType.AlwaysAnimate;

                if (stop == true)
                {
                    animComponent.Stop();
                }
                else if (pause == true)
                {
                    if (animComponent[clip.name].speed != 0)
                    {
                        animComponent[clip.name].speed = 0;
                    }
                }
                else
                {
                    // Play is skipped when the clip is already running, so firing again only
                    // updates the speed. A clip paused by an earlier Fire therefore resumes.
                    if (!animComponent.IsPlaying(clip.name))
                    {
                        animComponent.Play(clip.name);
                    }

                    if (animComponent[clip.name].speed != speed)
                    {
                        animComponent[clip.name].speed = speed;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("No animation component on " + gameObject.name);
        }
    }

}
