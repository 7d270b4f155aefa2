/*
 * Toggles the AudioSource cached in Awake on each Fire: a playing source is paused, and a stopped
 * or paused one is played.
 */
using UnityEngine;

public abstract class AudioSourcePlayPauseReactorImpl : FireReactorBase
{
    AudioSource source;

    void Awake()
    {
        Register();
        source = GetComponent<AudioSource>();
    }

    public override void Fire()
    {
        if (source != null)
        {
            if (source.isPlaying)
            {
                source.Pause();
            }
            else
            {
                source.Play();
            }
        }
        else
        {
            Debug.LogError("No audio source on " + gameObject.name);
        }
    }
}
