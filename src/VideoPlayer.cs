/*
 * Plays a video on the attached renderer and fades it in and out through a nested controller that
 * writes one alpha value into up to three materials from coroutines run on this component. Init
 * creates the controller once, choosing a key-frame start when there is no fade-in.
 * WaitForMediaToLoad waits for the cached media, puts its texture on the renderer, starts the
 * fade-in and calls Play. UpdateMedia then polls the media state each frame and starts the
 * fade-out so that it ends with the clip. When playback stops it reports analytics and raises the
 * reached-end or pause event.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class VideoPlayer : MediaPlayer
{
    /// <summary>
    /// Keeps one alpha value and three materials, and every change to alpha or ShowVideo rewrites
    /// all of them at once; fades are coroutines started on the owning MonoBehaviour.
    /// </summary>
    private class TransparencyController
    {
        private MonoBehaviour monoBehavior;
        /// <summary>
        /// Fixed slots: 0 video, 1 key frame, 2 border; any slot may be null and is then skipped.
        /// </summary>
        private Material[] materials;

        /// <summary>
        /// Starts true, so FadedOut stays false until the first FadeOut call.
        /// </summary>
        private bool fadingIn = true;
        
        private bool showVideo;
        public bool ShowVideo
        {
            get { return showVideo; }
            set 
            { 
                showVideo = value;
                UpdateMaterials();
            }
        }
        
        /// <summary>
        /// Turns true as soon as FadeOut is called, while that fade is still running, and stays
        /// true until the next FadeIn.
        /// </summary>
        public bool FadedOut
        {
            get { return !fadingIn; }
        }

        /// <summary>
        /// When this differs from totalFadeTime after a disable, OnEnable restarts PerformFade,
        /// which continues from this point.
        /// </summary>
        private float currentFadeTime;
        private float totalFadeTime;

        private float currentAlpha;

        /// <summary>
        /// targetBorderColor is the configured color; borderColor is what the border material gets,
        /// with its alpha scaled by the current fade alpha.
        /// </summary>
        private Color targetBorderColor = new Color(1f, 1f, 1f, 1f);
        private Color borderColor = new Color(1f, 1f, 1f, 0f);
        public Color BorderColor
        {
            get { return targetBorderColor; }
            set
            {
                targetBorderColor = value;
                // Only the RGB is taken over at once; the applied alpha is recomputed on the next
                // UpdateMaterials, which this setter does not call.
                borderColor = new Color(targetBorderColor.r, targetBorderColor.g, targetBorderColor.b, borderColor.a);
            }
        }

        private float CurrentAlpha 
        { 
            get { return currentAlpha;}
            set 
            { 
                currentAlpha = value; 
                UpdateMaterials(); 
            }
        }

        /// <summary>
        /// With keyFrame (Init passes fadeInSeconds &lt;= 0) the key-frame material shows at full
        /// alpha; otherwise alpha starts at 0 and showVideo stays at its default false, so nothing
        /// is visible until a fade.
        /// </summary>
        public TransparencyController(MonoBehaviour monoBehavior, Material materialVideo, Material materialKeyFrame, Material materialBorder, bool keyFrame)
        {
            this.monoBehavior = monoBehavior;

            materials = new Material[3];
            materials[0] = materialVideo;
            materials[1] = materialKeyFrame;
            materials[2] = materialBorder;

            if (keyFrame)
            {
                ShowVideo = false;
                CurrentAlpha = 1f;
            }
            else
            {
                CurrentAlpha = 0f;
            }
        }

        /// <summary>
        /// Coroutines stop when the component is disabled, so an unfinished fade is restarted here;
        /// after a finished fade the loop is skipped and only the final alpha is applied again.
        /// </summary>
        public void OnEnable()
        {
            if (currentFadeTime != totalFadeTime)
            {
                StartFade();
            }
        }

        public void FadeIn(float seconds)
        {
            if (seconds < 0)
            {
                // A negative duration is reported as a soft error and leaves any running fade
                // untouched.
                ErrorSystem.RaiseSoftError(new IndexOutOfRangeException("Video Player Transparency Controller: " + "Fade In: Invalid Time: " + seconds));
                return;
            }

            fadingIn = true;
            currentFadeTime = 0f;
            totalFadeTime = seconds;
            StartFade();
        }

        public void FadeOut(float seconds)
        {
            if (seconds < 0)
            {
                ErrorSystem.RaiseSoftError(new IndexOutOfRangeException("Video Player Transparency Controller: " + "Fade Out: Invalid Time: " + seconds));
                return;
            }

            fadingIn = false;
            currentFadeTime = 0;
            totalFadeTime = seconds;
            StartFade();
        }

        private void StartFade()
        {
            monoBehavior.StartCoroutine(PerformFade());
        }

        /// <summary>
        /// The video slot gets the alpha only while showVideo and the key-frame slot only while
        /// not, so at most one of them is visible; the border follows alpha either way, e.g. alpha
        /// 0.5 with target border alpha 0.8 gives 0.4.
        /// </summary>
        private void UpdateMaterials()
        {
            if (materials[0] != null)
            {
                materials[0].SetFloat("_Alpha", showVideo ? currentAlpha : 0f);
            }

            if (materials[1] != null)
            {
                materials[1].SetFloat("_Alpha", showVideo ? 0f : currentAlpha);
            }

            borderColor.a = currentAlpha*targetBorderColor.a;
            if (materials[2] != null)
            {
                materials[2].color = borderColor;
            }
        }

        /// <summary>
        /// Each frame adds Time.deltaTime, clamped to the total, and the alpha is the elapsed
        /// fraction: total 2 s, elapsed 0.5 s gives 0.25 fading in or 0.75 fading out. The loop
        /// also ends once DeInit has cleared monoBehavior.
        /// </summary>
        private IEnumerator PerformFade()
        {
            // A zero duration skips the loop, and the final alpha below is applied at once.
            float fadeStep = totalFadeTime > 0 ? 1 / totalFadeTime : 0;

            while (currentFadeTime < totalFadeTime && monoBehavior != null )
            {
                currentFadeTime = Mathf.Min(currentFadeTime + Time.deltaTime, totalFadeTime);
                float lerp = currentFadeTime * fadeStep;

                CurrentAlpha = fadingIn ? lerp : 1f-lerp;

                yield return new WaitForEndOfFrame();
            }

            // Marks the fade as finished.
            totalFadeTime = 0;
            // Ends at full alpha after a fade-in and at zero after a fade-out.
            CurrentAlpha = fadingIn ? 1f : 0f;
        }

        /// <summary>
        /// Stops every coroutine on the owning component, not only fades, and drops the materials;
        /// the controller must not be used afterwards, and the outer DeInit discards it.
        /// </summary>
        public void DeInit()
        {
            if (monoBehavior != null)
            {
                monoBehavior.StopAllCoroutines();
                monoBehavior = null;
            }
            materials = null;
        }
    }

    /// <summary>
    /// Null before Init and after DeInit.
    /// </summary>
    private TransparencyController transparencyController;

    private IAnalyticsVideo analytics;
    private AnalyticsDefaultVideoParameters defaultParams;

    /// <summary>
    /// Hides the video material and shows the key frame before stopping.
    /// </summary>
    public override bool Stop()
    {
        transparencyController.ShowVideo = false;
        return base.Stop();
    }

    public override void Init(string mediaPath, bool autoStart, float fadeInSeconds, float fadeOutSeconds, MediaPlayerDoneLoading doneLoadingMethod, 
        Material materialVideo = null, Material materialKeyFrame = null, Material materialBorder = null)
    {
        // Without a video material the component disables itself and base Init is skipped.
        if (materialVideo == null)
        {
            Utilities.Log.Error("Video Player: " + "Init: material to use was null");
            enabled = false;
            return;
        }
        // On a repeated Init the existing controller is kept, so its materials and start mode come
        // from the first call.
        if (transparencyController == null)
        {
            transparencyController = new TransparencyController(this, materialVideo, materialKeyFrame, materialBorder, fadeInSeconds <= 0);
        }

        base.Init(mediaPath, autoStart, fadeInSeconds, fadeOutSeconds, doneLoadingMethod, materialVideo, materialKeyFrame, materialBorder);
    }

    public override void SetExperienceHandler(object obj)
    {
        base.SetExperienceHandler(obj);
        // handler is set by the base call, so analytics is available only after this method has
        // run.
        analytics = handler.analyticsVideo;
        defaultParams = handler.GenerateDefaultVideoParameters();
    }

    protected override void DeInit(bool unRegister)
    {
        if(transparencyController != null)
        {
            transparencyController.DeInit();
            transparencyController = null;
        }

        base.DeInit(unRegister);
    }

    protected override void OnEnable ()
    {
        // Lets an interrupted fade resume before the base enable logic.
        if (transparencyController != null)
        {
            transparencyController.OnEnable();
        }

		base.OnEnable ();
	}

    protected override void EditorInitMediaPlayerHelper()
    {
        renderer.enabled = true;
    }

    protected override IEnumerator WaitForMediaToLoad(object[] args)
    {
        if (cachedMedia != null)
        {
            // args must hold two bools: fullScreen, then reset.
            bool fullScreen = (bool)args[0];
            bool reset = (bool)args[1];

            if (!cachedMedia.initialized)
            {
                cachedMedia.Init();
            }

            // Polls once per frame until the media reports loaded or FinishInit returns true.
            while (!cachedMedia.loaded && !cachedMedia.FinishInit())
            {
                yield return new WaitForEndOfFrame();
            }

            if (cachedMedia.state == AVideoPlayerHelper.MediaState.ERROR)
            {
                ErrorSystem.RaiseSoftError(new Exception("Video Player: " + "Wait For Video To Load: Error"));
                enabled = false;
                yield break;
            }

            // The renderer is shown and faded in only when a texture exists; Play is called either
            // way.
            if (cachedMedia.texture != null)
            {
                renderer.materials[0].SetTexture("_MainTex", cachedMedia.texture);
                transparencyController.FadeIn(fadeInSeconds);
                renderer.enabled = true;
            }

            Play(fullScreen, reset);
        }
    }

    protected override IEnumerator UpdateMedia()
    {
        if (cachedMedia != null)
        {
            //////////////////////////////////////////////////////////
            // wait a few frame as workaround for a video playing issue on Android
            // happens on some devices, samsung galaxy s3 for example - usually
            // video shows a couple of frames with old texture before being updated with fresh one
            sendAnalytics = true;
            // Audio is muted during the wait; the loop exits early once mediaPoll is cleared.
            mediaPoll = true;
            cachedMedia.volume = 0;
            int frameIt = 0;
            while (frameIt < 20)
            {
                doMedia = true;
                if (!mediaPoll)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();

                frameIt++;
            }
            doMedia = false;
            mediaPoll = true;

            // Rewinds to the start so the frames played during the muted wait are not lost.
            if (stateCurrent == AVideoPlayerHelper.MediaState.PLAYING)
            {
                cachedMedia.position = 0;
            }
            cachedMedia.volume = 1;

            // A replay after the fade-out fades the video in again.
            if (transparencyController.FadedOut)
            {
                transparencyController.FadeIn(fadeInSeconds);
            }
            // Switches from the key-frame material to the video material.
            transparencyController.ShowVideo = true;

            OnPlayEvent();

            float length = Length;
            // For example, length 30 and fadeOutSeconds 2 start the fade once the position passes
            // 28; the fade length is the time left then, so it ends with the clip.
            float timeToBeginFade = length - fadeOutSeconds;
            // A fade-out of 0 or less never starts.
            bool needToStartFadeOut = fadeOutSeconds > 0;
            AVideoPlayerHelper.MediaState prevState = GetState();
            // Runs while the component is enabled and the state stays PLAYING; any other state
            // ends the loop.
            while (enabled)
            {
                doMedia = true;
                AVideoPlayerHelper.MediaState state = GetState();

                if (needToStartFadeOut)
                {
                    float currTime = cachedMedia.position;
                    if (currTime > timeToBeginFade)
                    {
                        float timeLeft = length - currTime;
                        transparencyController.FadeOut(timeLeft);
                        needToStartFadeOut = false;
                    }
                }

                if (state != AVideoPlayerHelper.MediaState.PLAYING)
                {
                    if (state == AVideoPlayerHelper.MediaState.ERROR)
                    {
                        ErrorSystem.RaiseSoftError(
                            new Exception("Video Player: " +
                                string.Format("Update Video: Error attempting update, (state was \"{0}\" now \"{1}\" ", prevState, state)));
                        enabled = false;
                    }

                    break;
                }

                prevState = state;
				yield return new WaitForEndOfFrame();
            }

            // The state is read again after the loop, so it can differ from the last state seen
            // inside it.
            AVideoPlayerHelper.MediaState endState = GetState();
            doMedia = false;

            // Reaching the end and errors are reported; a pause sends no report; any other end
            // state is only logged.
            if (sendAnalytics)
            {
                switch (endState)
                {
                    case AVideoPlayerHelper.MediaState.REACHED_END:
                        SendAnalyticReport(MediaPlayer.StoppedReason.ReachedEnd, endState);
                        break;
                    case AVideoPlayerHelper.MediaState.PAUSED:
                        break;
                    case AVideoPlayerHelper.MediaState.ERROR:
                        SendAnalyticReport(MediaPlayer.StoppedReason.Error, endState);
                        break;
                    default:
                        Utilities.Log.Error("Video Player: " + string.Format("Update Video: Unexpected end state of video \"{0}\"", endState.ToString()));
                        break;
                }
            }

            // These events fire whether or not analytics were sent.
            switch (endState)
            {
                case AVideoPlayerHelper.MediaState.REACHED_END:
                    OnReachedEndEvent();
                    break;
                case AVideoPlayerHelper.MediaState.PAUSED:
                    OnPauseEvent();
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing until SetExperienceHandler has supplied the analytics interface.
    /// </summary>
    protected override void LogAnalyticReport(string haltReason, int pauseCnt, int targetLostCnt, float percent, float length)
    {
        if (analytics != null)
        {
            analytics.LogVideoPlayed(defaultParams, haltReason, pauseCnt, targetLostCnt, percent, length);
        }
    }
}
