using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared base of the video and audio players: holds the cached media (the local file played through
/// the platform's VideoPlayerHelper), starts, pauses and stops it, polls it once per frame while a
/// subclass's UpdateMedia runs, and raises the play, pause and reached-end events. The experience
/// handler hooks the experience's play/reached-end handlers and its deactivation in here.
/// </summary>
public abstract class MediaPlayer : MonoBehaviour, iExperienceHandlerSubscriber
{
    public enum StoppedReason
    {
        ReachedEnd,
        Stopped,
        ChapterEnded,
        Error
    }

    /// <summary>
    /// Pauses and resumes every playing media at once, for screens that cover the experience.
    /// </summary>
    public static class Utils
    {
        private static readonly List<MediaPlayer> pausedMedia = new List<MediaPlayer>();

        public static void PauseAllPlayingMedia()
        {
            foreach (MediaPlayer player in players.ToArray())
            {
                if (player != null && player.GetState() == AVideoPlayerHelper.MediaState.PLAYING && player.Pause())
                {
                    pausedMedia.Add(player);
                }
            }
        }

        public static void ResumeAllPreviouslyPlayingMedia()
        {
            foreach (MediaPlayer player in pausedMedia)
            {
                // Media stopped or hidden in the meantime stays as it is.
                if (player != null && player.gameObject.activeInHierarchy && player.GetState() == AVideoPlayerHelper.MediaState.PAUSED)
                {
                    player.Play(false);
                }
            }
            pausedMedia.Clear();
        }
    }

    /// <summary>
    /// The local media file opened in the platform player. Init has the player load it; FinishInit,
    /// polled until it returns true, waits for the player's outcome and hands it the video texture.
    /// </summary>
    protected class CachedMedia
    {
        private readonly VideoPlayerHelper helper = new VideoPlayerHelper();
        private bool failed;

        public readonly string path;
        public bool initialized { get; private set; }
        public bool loaded { get; private set; }
        public Texture texture { get; private set; }

        public CachedMedia(string path)
        {
            this.path = path;
        }

        public AVideoPlayerHelper.MediaState state
        {
            get { return failed ? AVideoPlayerHelper.MediaState.ERROR : helper.GetStatus(); }
        }

        public float length
        {
            get { return loaded ? helper.GetLength() : 0f; }
        }

        public float volume
        {
            set { helper.SetVolume(Mathf.Clamp01(value)); }
        }

        public float position
        {
            get { return loaded ? helper.GetCurrentPosition() : 0f; }
            set
            {
                if (loaded)
                {
                    helper.SeekTo(value);
                }
            }
        }

        public void Init()
        {
            initialized = true;
            if (!helper.Init())
            {
                Utilities.Log.Error("Media Player: " + string.Format("Cached Media: Init: The platform player could not be initialised for \"{0}\".", path));
                failed = true;
                return;
            }
            // Playback waits for the player's Play call.
            if (!helper.Load(path, AVideoPlayerHelper.MediaType.ON_TEXTURE, false, 0f))
            {
                Utilities.Log.Error("Media Player: " + string.Format("Cached Media: Init: Failed to load \"{0}\".", path));
                failed = true;
            }
        }

        /// <summary>
        /// True once loading is over, whether it succeeded or failed (state then reads ERROR).
        /// </summary>
        public bool FinishInit()
        {
            if (loaded || failed)
            {
                return true;
            }
            if (!initialized)
            {
                Init();
                if (failed)
                {
                    return true;
                }
            }

            AVideoPlayerHelper.MediaState current = helper.GetStatus();
            if (current == AVideoPlayerHelper.MediaState.NOT_READY)
            {
                return false;
            }
            if (current == AVideoPlayerHelper.MediaState.ERROR)
            {
                failed = true;
                return true;
            }

            // Video frames go to a texture of the picture's size; audio has no picture and no texture.
            if (helper.IsPlayableOnTexture() && helper.GetVideoWidth() > 0 && helper.GetVideoHeight() > 0)
            {
                Texture2D videoTexture = new Texture2D(helper.GetVideoWidth(), helper.GetVideoHeight(), TextureFormat.RGBA32, false);
                videoTexture.filterMode = FilterMode.Bilinear;
                videoTexture.wrapMode = TextureWrapMode.Clamp;
                helper.SetVideoTextureID(videoTexture.GetInstanceID());
                texture = videoTexture;
            }
            loaded = true;
            return true;
        }

        public AVideoPlayerHelper.MediaState Update()
        {
            return failed ? AVideoPlayerHelper.MediaState.ERROR : helper.UpdateVideoData();
        }

        public bool Play(bool fullScreen, float seekPosition)
        {
            return loaded && helper.Play(fullScreen, seekPosition);
        }

        public bool Pause()
        {
            return loaded && helper.Pause();
        }

        public bool Stop()
        {
            return loaded && helper.Stop();
        }

        public void OnPause()
        {
            if (loaded)
            {
                helper.OnPause();
            }
        }

        public void Release()
        {
            if (initialized)
            {
                helper.Stop();
                helper.Unload();
                helper.Deinit();
            }
            if (texture != null)
            {
                Destroy(texture);
                texture = null;
            }
            initialized = false;
            loaded = false;
        }
    }

    /// <summary>
    /// Every initialised player, for Utils.
    /// </summary>
    private static readonly List<MediaPlayer> players = new List<MediaPlayer>();

    protected ExperienceHandler handler;
    protected CachedMedia cachedMedia;

    protected float fadeInSeconds;
    protected float fadeOutSeconds;

    /// <summary>
    /// True from the start of a play until its analytics report is sent.
    /// </summary>
    protected bool sendAnalytics;
    /// <summary>
    /// Cleared when a poll finds the media no longer playing, or on a pause or stop; ends the
    /// subclasses' warm-up frames early.
    /// </summary>
    protected bool mediaPoll;
    /// <summary>
    /// While set, the media is polled (and its frame updated) once per frame in Update.
    /// </summary>
    protected bool doMedia;
    /// <summary>
    /// The state found by the last poll.
    /// </summary>
    protected AVideoPlayerHelper.MediaState stateCurrent = AVideoPlayerHelper.MediaState.NOT_READY;

    private event Action playEvent;
    private event Action pauseEvent;
    private event Action<MediaPlayer> reachedEndEvent;

    private ExperienceHandler registeredHandler;
    private IEnumerator updateRoutine;
    private IEnumerator platformLoadRoutine;
    private bool resumeOnEnable;
    private int pauseCount;
    private int targetLostCount;

    public bool MediaLoaded
    {
        get { return cachedMedia != null && cachedMedia.loaded; }
    }

    public float Length
    {
        get { return cachedMedia != null ? cachedMedia.length : 0f; }
    }

    public AVideoPlayerHelper.MediaState GetState()
    {
        return cachedMedia != null ? cachedMedia.state : AVideoPlayerHelper.MediaState.NOT_READY;
    }

    /// <summary>
    /// Has the platform player load the media and calls doneLoadingMethod (when given) once it has
    /// loaded, also when loading failed, so creation goes on and the error shows on play. Playback
    /// starts only with Play, whose first call finishes the set-up (the video texture) in the
    /// subclass's WaitForMediaToLoad. The materials are for subclasses that draw.
    /// </summary>
    public virtual void Init(string mediaPath, bool autoStart, float fadeInSeconds, float fadeOutSeconds, MediaPlayerDoneLoading doneLoadingMethod,
        Material materialVideo = null, Material materialKeyFrame = null, Material materialBorder = null)
    {
        if (string.IsNullOrEmpty(mediaPath))
        {
            Utilities.Log.Error("Media Player: " + "Init: media path was null or empty");
            enabled = false;
            return;
        }

        this.fadeInSeconds = fadeInSeconds;
        this.fadeOutSeconds = fadeOutSeconds;

        if (Application.isEditor)
        {
            EditorInitMediaPlayerHelper();
        }

        if (cachedMedia != null && cachedMedia.path != mediaPath)
        {
            StopUpdate();
            StopPlatformLoad();
            cachedMedia.Release();
            cachedMedia = null;
        }
        if (cachedMedia == null)
        {
            cachedMedia = new CachedMedia(mediaPath);
        }
        if (!cachedMedia.initialized)
        {
            cachedMedia.Init();
        }
        if (!players.Contains(this))
        {
            players.Add(this);
        }

        StopPlatformLoad();
        platformLoadRoutine = WaitForPlatformLoad(doneLoadingMethod);
        StartCoroutine(platformLoadRoutine);
    }

    private IEnumerator WaitForPlatformLoad(MediaPlayerDoneLoading doneLoadingMethod)
    {
        CachedMedia media = cachedMedia;
        while (media.state == AVideoPlayerHelper.MediaState.NOT_READY)
        {
            yield return new WaitForEndOfFrame();
        }
        if (media.state == AVideoPlayerHelper.MediaState.ERROR)
        {
            Utilities.Log.Error("Media Player: " + string.Format("Wait For Platform Load: \"{0}\" could not be loaded.", media.path));
        }
        platformLoadRoutine = null;
        if (doneLoadingMethod != null)
        {
            doneLoadingMethod(this);
        }
    }

    private void StopPlatformLoad()
    {
        if (platformLoadRoutine != null)
        {
            StopCoroutine(platformLoadRoutine);
            platformLoadRoutine = null;
        }
    }

    /// <summary>
    /// Hooks the experience's play and reached-end handlers (MediaExperience: touch/end redirect)
    /// and its deactivation into this player, once per handler.
    /// </summary>
    public virtual void SetExperienceHandler(object obj)
    {
        handler = obj as ExperienceHandler;
        if (handler == null)
        {
            Utilities.Log.Error("Media Player: " + "Set Experience Handler: the handler was not an ExperienceHandler");
            return;
        }
        if (handler == registeredHandler)
        {
            return;
        }
        if (registeredHandler != null)
        {
            registeredHandler.UnregisterForEventDeactivate(OnExperienceDeactivated);
        }
        registeredHandler = handler;
        handler.RegisterForPlayEvent(RegisterForPlayEvent);
        handler.RegisterForReachedEndEvent(RegisterForReachedEndEvent);
        handler.RegisterForEventDeactivate(OnExperienceDeactivated);
    }

    public void RegisterForPlayEvent(Action method)
    {
        playEvent -= method;
        playEvent += method;
    }

    public void RegisterForPauseEvent(Action method)
    {
        pauseEvent -= method;
        pauseEvent += method;
    }

    public void RegisterForReachedEndEvent(Action<MediaPlayer> method)
    {
        reachedEndEvent -= method;
        reachedEndEvent += method;
    }

    protected void OnPlayEvent()
    {
        if (playEvent != null)
        {
            playEvent();
        }
    }

    protected void OnPauseEvent()
    {
        if (pauseEvent != null)
        {
            pauseEvent();
        }
    }

    protected void OnReachedEndEvent()
    {
        if (reachedEndEvent != null)
        {
            reachedEndEvent(this);
        }
    }

    public void Play(bool reset)
    {
        Play(false, reset);
    }

    /// <summary>
    /// Plays from the start when reset or when the media had ended or was stopped, otherwise from
    /// where it is; media still loading is played once it has loaded.
    /// </summary>
    public void Play(bool fullScreen, bool reset)
    {
        if (cachedMedia == null)
        {
            Utilities.Log.Error("Media Player: " + "Play: the player was not initialised");
            return;
        }
        if (!gameObject.activeInHierarchy)
        {
            Utilities.Log.Warning("Media Player: " + string.Format("Play: \"{0}\" is inactive, not playing", name));
            return;
        }
        if (!MediaLoaded)
        {
            StartCoroutine(WaitForMediaToLoad(new object[] { fullScreen, reset }));
            return;
        }

        AVideoPlayerHelper.MediaState state = GetState();
        bool fromStart = reset || state == AVideoPlayerHelper.MediaState.REACHED_END || state == AVideoPlayerHelper.MediaState.STOPPED;
        StopUpdate();
        if (!cachedMedia.Play(fullScreen, fromStart ? 0f : cachedMedia.position))
        {
            Utilities.Log.Error("Media Player: " + string.Format("Play: \"{0}\" failed to play", cachedMedia.path));
            return;
        }
        updateRoutine = UpdateMedia();
        StartCoroutine(updateRoutine);
    }

    public bool Pause()
    {
        return Pause(true);
    }

    private bool Pause(bool countPause)
    {
        if (!MediaLoaded)
        {
            return false;
        }
        bool wasPlaying = GetState() == AVideoPlayerHelper.MediaState.PLAYING;
        mediaPoll = false;
        bool paused = cachedMedia.Pause();
        if (paused && wasPlaying && countPause)
        {
            pauseCount++;
        }
        return paused;
    }

    /// <summary>
    /// Stops playback and rewinds; an unfinished play is reported as stopped.
    /// </summary>
    public virtual bool Stop()
    {
        if (!MediaLoaded)
        {
            return false;
        }
        if (sendAnalytics)
        {
            SendAnalyticReport(StoppedReason.Stopped, GetState());
        }
        StopUpdate();
        return cachedMedia.Stop();
    }

    public void Back()
    {
        if (handler == null)
        {
            Utilities.Log.Error("Media Player: " + "Back: no experience handler");
            return;
        }
        handler.Back();
    }

    public bool CanGoBack()
    {
        return handler != null && handler.CanGoBack();
    }

    /// <summary>
    /// Logs one report per play: the pauses and target losses since it started and how far it got.
    /// </summary>
    protected void SendAnalyticReport(StoppedReason reason, AVideoPlayerHelper.MediaState state)
    {
        float length = Length;
        float percent = state == AVideoPlayerHelper.MediaState.REACHED_END ? 100f : (length > 0f ? Mathf.Clamp01(cachedMedia.position / length) * 100f : 0f);
        LogAnalyticReport(reason.ToString(), pauseCount, targetLostCount, percent, length);
        sendAnalytics = false;
        pauseCount = 0;
        targetLostCount = 0;
    }

    private void OnExperienceDeactivated(AExperience.DeactivationReason reason)
    {
        switch (reason)
        {
            case AExperience.DeactivationReason.TargetTrackingLost:
                // The object goes inactive next, which pauses the media (OnDisable).
                if (sendAnalytics)
                {
                    targetLostCount++;
                }
                break;
            case AExperience.DeactivationReason.EndChapter:
                if (sendAnalytics)
                {
                    SendAnalyticReport(StoppedReason.ChapterEnded, GetState());
                }
                if (MediaLoaded)
                {
                    Stop();
                }
                break;
            case AExperience.DeactivationReason.Error:
                if (sendAnalytics)
                {
                    SendAnalyticReport(StoppedReason.Error, GetState());
                }
                if (MediaLoaded)
                {
                    Stop();
                }
                break;
        }
    }

    private void StopUpdate()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
            updateRoutine = null;
        }
        doMedia = false;
    }

    private void Update()
    {
        if (!doMedia || cachedMedia == null)
        {
            return;
        }
        stateCurrent = cachedMedia.Update();
        if (stateCurrent != AVideoPlayerHelper.MediaState.PLAYING)
        {
            mediaPoll = false;
        }
    }

    /// <summary>
    /// Media paused because its object went inactive plays on when the object is active again.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (resumeOnEnable)
        {
            resumeOnEnable = false;
            Play(false);
        }
    }

    private void OnDisable()
    {
        // The platform player would play on unseen.
        if (GetState() == AVideoPlayerHelper.MediaState.PLAYING)
        {
            resumeOnEnable = Pause(false);
        }
        doMedia = false;
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused && cachedMedia != null)
        {
            cachedMedia.OnPause();
        }
    }

    private void OnDestroy()
    {
        DeInit(true);
    }

    /// <summary>
    /// Releases the media; with unRegister also leaves the experience's deactivation and Utils.
    /// </summary>
    protected virtual void DeInit(bool unRegister)
    {
        if (sendAnalytics && MediaLoaded)
        {
            SendAnalyticReport(StoppedReason.Stopped, GetState());
        }
        StopUpdate();
        StopPlatformLoad();
        if (cachedMedia != null)
        {
            cachedMedia.Release();
            cachedMedia = null;
        }
        if (unRegister)
        {
            players.Remove(this);
            if (registeredHandler != null)
            {
                registeredHandler.UnregisterForEventDeactivate(OnExperienceDeactivated);
                registeredHandler = null;
            }
        }
    }

    /// <summary>
    /// Called by Init in the editor, where the device's own drawing of the media is missing
    /// (VideoPlayer shows its renderer).
    /// </summary>
    protected virtual void EditorInitMediaPlayerHelper()
    {
    }

    /// <summary>
    /// Loads the media if needed, then plays it: args are { bool fullScreen, bool reset }.
    /// </summary>
    protected abstract IEnumerator WaitForMediaToLoad(object[] args);

    /// <summary>
    /// Runs while the media plays (started by Play): sets doMedia for polling and raises the events.
    /// </summary>
    protected abstract IEnumerator UpdateMedia();

    protected abstract void LogAnalyticReport(string haltReason, int pauseCnt, int targetLostCnt, float percent, float length);
}
