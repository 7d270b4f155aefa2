/*
 * On each Fire, drives the legacy Animation component cached in Awake. It either stops all clips,
 * freezes the clip at speed zero, or cross-fades into the clip and applies the configured speed.
 * The stoppingType enum is mapped to a Unity PlayMode just before use, so Inspector edits take
 * effect on the next Fire. Awake must run first, since it calls Register and caches the component
 * reference.
 */
using UnityEngine;

public abstract class AnimationCrossFadeReactorImpl : FireReactorBase
{

    public AnimationClip clip;
    /// <summary>
    /// Seconds over which CrossFade blends from the current clips into this one.
    /// </summary>
    public float fadeLength = 0.3f;

    public enum StopType
    {
        stopSameLayer,
        stopAll
    }

    public StopType stoppingType;
    public float speed;
    public bool stop;
    public bool pause;
    Animation animComponent;
    float playSpeed;
    PlayMode pm;

    void Awake()
    {
        Register();
        animComponent = GetComponent<Animation>();
    }

    public override void Fire()
    {
        switch (stoppingType)
        {
            case StopType.stopSameLayer:
                pm = PlayMode.StopSameLayer;
                break;
            case StopType.stopAll:
                pm = PlayMode.StopAll;
                break;
        }
        // normal animation
        if (animComponent != null)
        {
            // A missing clip passes this check only when stop is set, so the pause and play
            // branches, which read clip.name, always have a clip.
            if (clip != null || stop == true)
            {
                // The culling type ends as AlwaysAnimate, so the clip keeps animating while its
                // renderers are off-screen.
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
                    // Cross-fading only when the clip is not already playing keeps repeated Fires
                    // from restarting the blend. The speed below is still reapplied, so a clip
                    // paused by an earlier Fire resumes.
                    if (!animComponent.IsPlaying(clip.name))
                    {
                        animComponent.CrossFade(clip.name, fadeLength, pm);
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
