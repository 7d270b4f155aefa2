/*
 * Controls the AudioSource cached in Awake when fired. stop takes precedence over pause; otherwise
 * the assigned clip is restarted from the beginning.
 */
using UnityEngine;

public abstract class AudioSourcePlayClipReactorImpl : FireReactorBase
{
    public AudioClip clip;
    public bool stop;
    public bool pause;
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
            if (stop)
            {
                source.Stop();
            }
            else if (pause)
            {
                source.Pause();
            }
            else
            {
                // Stopping first means that firing while audio plays restarts playback rather than
                // continuing it.
                if (source.isPlaying)
                {
                    source.Stop();
                }

                // Clips are compared by name, so a different clip asset with the same name is not
                // swapped in. clip must be assigned for this branch.
                if (source.clip == null || source.clip.name != clip.name)
                {
                    source.clip = clip;
                }
                source.Play();
            }
        }
        else
        {
            Debug.LogError("No audio source on " + gameObject.name);
        }
    }
}
