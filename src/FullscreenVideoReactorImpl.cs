/*
 * When fired, looks up the remote video URL for the configured identifier through the experience
 * handler and, if one is found, logs an event and plays it fullscreen.
 */
using UnityEngine;
using Utilities;

public abstract class FullscreenVideoReactorImpl : FireReactorBase
{
    [SerializeField]
    private VideoPlayerBehaviorImpl.VideoIdentifier identifier;

    public override void Fire()
    {
        ExperienceHandler eh = this.handler as ExperienceHandler;

        string url = eh.GetVideoRemoteUrlByIndex(identifier);

        if (!string.IsNullOrEmpty(url))
        {
            Utilities.Log.ReportEvent("PlayFullScreenMovie", url);
            Handheld.PlayFullScreenMovie(url);
        }
    }
}
