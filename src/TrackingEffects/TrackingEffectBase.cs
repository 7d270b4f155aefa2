using System;
using System.Collections;
using Targets;
using TrackingEffects.Data;
using UnityEngine;
using Utilities;

namespace TrackingEffects
{
    /// <summary>
    /// Non template trackingEffect interface, Defines the base transform responsibilities
    /// </summary>
    public abstract class TrackingEffectBase : MonoBehaviour, ITrackerEventHandler, IPhaseCompletion
    {
        #region public varibles

        /// <summary>
        /// Tracking pahse of the tracking effect
        /// </summary>
        private TrackingPhase phase;

        /// <summary>
        /// Gets the tracking phase
        /// </summary>
        public TrackingPhase Phase
        {
            get
            {
                return phase;
            }
        }

        /// <summary>
        /// Gets the percent done of the tracking effect
        /// </summary>
        public float FullPercent
        {
            get
            {
                // Only the download phase reports real progress; every other phase gives zero.
                return GetPercentDone(phase);
            }
        }
        #endregion

        #region private variables

        /// <summary>
        /// is this tracking effect initialized
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// When true, the camera will be set
        /// </summary>
        private bool updateCamera = false;

        /// <summary>
        /// Target Cached
        /// </summary>
        private ITargetTransform _target;
        
        /// <summary>
        /// Transform cached
        /// </summary>
        private Transform _transformCache;
        
        /// <summary>
        /// Cached target transform
        /// </summary>
        private Transform _targetTransform;

        /// <summary>
        /// Action called on ondeath
        /// </summary>
        private Action<TrackingEffectBase, ITargetTransform> onDeath = delegate { };
        #endregion

        #region protected properties

        /// <summary>
        /// Gets the target
        /// </summary>
        public ITargetTransform target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;

                // update target transform
                _targetTransform = _target != null ? _target.Transform : null;

                // update the name
                SetName();

                // become the good life
                if (_target != null)
                {
                    // try scanning...
                    if (_state == State.Scanning)
                    {
                        // A target found while scanning leads into the transition; otherwise the
                        // effect jumps straight to downloading.
                        state = State.TransitionToTracking;
                    }
                    else // modelviewer
                    {
                        state = State.DownloadStart;
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates the tracking effect
        /// </summary>
        public void Deactivate()
        {
            // None stops the coroutines and runs CleanUp.
            state = State.None;
        }

        /// <summary>
        /// Switches the tracking effect to the decompress state
        /// </summary>
        public void DecompressStart()
        {
            state = State.DecompressStart;
        }

        /// <summary>
        /// Gets the cached transform
        /// </summary>
        protected Transform transformCache
        {
            get
            {
                return _transformCache;
            }
        }

        /// <summary>
        /// Gets the cached target transform
        /// </summary>
        protected Transform targetTransform
        {
            get
            {
                return _targetTransform;
            }
        }

        /// <summary>
        /// Gets the ar camera in the scene
        /// </summary>
        protected Camera objectCamera
        {
            get
            {
                return ApplicationManager.ObjectCamera;
            }
        }

        /// <summary>
        /// Gets the ar camera in the scene
        /// </summary>
        protected Camera arCamera
        {
            get
            {
                return ApplicationManager.ARCamera.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// Gets the distance from this effect and the object camera
        /// </summary>
        protected float cameraOffset
        {
            get
            {
                // This places the effect half a unit past the near clip plane, in local units of
                // the camera's scale. For example, near 0.3 and scale z 2 give 0.4. A zero scale
                // gives 0.
                return objectCamera.transform.lossyScale.z != 0f ? (objectCamera.nearClipPlane + .5f) / objectCamera.transform.lossyScale.z : 0f;
            }
        }

        /// <summary>
        /// Gets the object camera frustum range
        /// </summary>
        protected Vector2 frustumRange
        {
            get
            {
                // see if the resolution has changed
                if (Screen.width != lastCheckedScreenSize.x || Screen.height != lastCheckedScreenSize.y)
                {
                    // The frustum half-size is computed again only when the screen size changes,
                    // and is cached otherwise.
                    lastCheckedScreenSize = new Vector2(Screen.width, Screen.height);

                    // if zero, skip!
                    if (lastCheckedScreenSize.x == 0 || lastCheckedScreenSize.y == 0)
                    {
                        // A zero-sized screen falls back to a half-size of 0.5 in each direction.
                        _screenRange = Vector2.one * 0.5f;
                    }
                    else
                    {
                        // These are half widths, so the range is measured from the screen center.
                        _screenRange = new Vector2(objectCamera.WidthOfFrustumAtCameraDistance(cameraOffset), objectCamera.HeightOfFrustumAtCameraDistance(cameraOffset)) * 0.5f;
                    }
                }

                return _screenRange;
            }
        }

        /// <summary>
        /// Gets/ sets the state of the tracking effect
        /// </summary>
        protected State state
        {
            get
            {
                return _state;
            }
            set
            {
                // Setting a state always stops every coroutine, even when the value is the same as
                // before.
                _state = value;
                // Camera updates are suppressed until the new state's coroutine has been started.
                updateCamera = false;

                StopAllCoroutines();

                // The state name selects the coroutine, so renaming an enum value breaks the link
                // to its OnUpdate method.
                string coroutineName = "OnUpdate" + _state.ToString();

                // Phase is reset first so that states without a phase report zero progress.
                phase = TrackingPhase.None;
                switch (_state)
                {
                    // call scanning
                    case State.Scanning:
                        // set the position here for one time
                        _transformCache.parent = objectCamera.transform;
                        _transformCache.localScale = Vector3.one;
                        _transformCache.localRotation = Quaternion.identity;
                        // The local offset is set first, then the world position is set again
                        // directly.
                        _transformCache.localPosition = Vector3.forward * cameraOffset;

                        // re do the position
                        _transformCache.position = objectCamera.transform.position + (objectCamera.transform.forward * cameraOffset);

                        break;

                    // see if we need to extend this..
                    case State.TransitionToTracking:
                        break;

                    case State.DownloadStart:
                        phase = TrackingPhase.Download;
                        break;

                    // decompress start
                    case State.DecompressStart:
                        phase = TrackingPhase.Decompress;
                        break;

                    // instantiation
                    case State.InstantiateStart:
                        phase = TrackingPhase.Instantiate;
                        break;

                    // kill effect
                    case State.Tracking:
                        // Reaching Tracking destroys the effect, and no coroutine is started.
                        Destroy(gameObject);
                        return;

                    case State.None:
                        // None starts no coroutine and cleans up the child effects.
                        coroutineName = string.Empty;
                        CleanUp();
                        break;

                    default:
                        Log.Error("TrackingEffectBase: set_state: Set to unhandled state: " + _state, null);
                        // An unhandled state, such as InstantiateStart, disables the behaviour; a
                        // state with no OnUpdate method is treated the same way.
                        enabled = false;
                        return;
                }

                // call a couroutine named OnUpdate_"StateName" ex: OnUpdate_Scanning, OnUpdate_TransitionToTracking
                if (!string.IsNullOrEmpty(coroutineName))
                {
                    // StartCoroutine by name needs a matching IEnumerator method, such as
                    // OnUpdateScanning.
                    StartCoroutine(coroutineName);

                    updateCamera = true;
                }
            }
        }
        #endregion

        #region states

        /// <summary>
        /// State that tracking effect can be in at any particular time
        /// </summary>
        protected enum State
        {
            /// <summary>
            /// Invalid state
            /// </summary>
            None = -1,

            /// <summary>
            /// State showed while the application is scanning for an image target
            /// </summary>
            Scanning = 0,

            /// <summary>
            /// State to transition from scanning for an image to having that target transition to tracking
            /// </summary>
            TransitionToTracking,

            /// <summary>
            /// State showed while the application is downloading an asset bundle
            /// </summary>
            DownloadStart,

            /// <summary>
            /// State showed while the application is decompressing an asset bundle
            /// </summary>
            DecompressStart,

            InstantiateStart,

            /// <summary>
            /// State showed while the application is tracking an image target with an instantiated asset bundle
            /// </summary>
            Tracking,

            /// <summary>
            /// Total number of states.  Is an invalid state
            /// </summary>
            Total,
        }
        #endregion

        /// <summary>
        /// State of the tracking effect
        /// </summary>
        private State _state = State.None;

        /// <summary>
        /// Cached on screen range
        /// </summary>
        private Vector2 _screenRange = Vector2.zero;

        /// <summary>
        /// Last size of the screen when we updated the _onFrustumXRange and _onFrustumYRange
        /// </summary>
        private Vector2 lastCheckedScreenSize = Vector2.zero;
        #region unity overrides

        /// <summary>
        /// Started
        /// </summary>
        private void Awake()
        {
            // Quitting is tracked so that OnDestroy can skip the death callback during shutdown.
            ApplicationManager.DoOnApplicationQuit += DoOnApplicationQuit;
        }

        private static bool applicationShuttingDown = false;
        private void DoOnApplicationQuit()
        {
            // The flag is static, so once set it holds for every instance.
            applicationShuttingDown = true;
        }
        /// <summary>
        /// This tracking effect has been enabled.  Reset to scanning and
        /// subscribe to ARCamera.  Run the CameraUpdate method to ensure this TrackingEffect
        /// will get set if there is no prior tracking to this event
        /// </summary>
        private void OnEnable()
        {
            // SetName changes the name only in the editor.
            SetName();

            if (initialized)
            {
                // ensure we have an arcamera ref
                if (ApplicationManager.ARCamera != null)
                {
                    // Registration happens only after Init, which is why TrackingEffectData
                    // enables the effect only after calling Init.
                    ApplicationManager.ARCamera.RegisterTrackerEventHandler(this, false);

                    if (_target == null)
                    {
                        // Without a target the effect starts scanning in front of the object
                        // camera.
                        state = State.Scanning;
                    }
                }
                else
                {
                    Log.Error("TrackingEffectBase: OnEnable: Could not RegisterTrackerEventHandler as the ARCamera has not been set.", null);
                }
            }
        }

        /// <summary>
        /// Unsubscribe to the ARCamera as we no longer need to receive the OnTrackablesUpdated event.
        /// </summary>
        private void OnDisable()
        {
            if (initialized && ApplicationManager.ARCamera != null)
            {
                ApplicationManager.ARCamera.UnregisterTrackerEventHandler(this);
            }

            // Disabling always resets the state to None, which runs CleanUp.
            state = State.None;
        }

        /// <summary>
        /// On destruction
        /// </summary>
        private void OnDestroy()
        {
            ApplicationManager.DoOnApplicationQuit -= DoOnApplicationQuit;

            // CleanUp may already have run from OnDisable; it is written so that a second call
            // does nothing.
            CleanUp();
            
            if(!applicationShuttingDown)
            {
                // The callback passes the target so the owner can drop its record of this effect.
                onDeath(this, this.target);
            }
        }

        /// <summary>
        /// Updates the camera state
        /// </summary>
        private void CameraUpdate()
        {
            OnCameraUpdate();
        }
        #endregion

        #region functions

        /// <summary>
        /// Initializes this tracking effect with a given action that is called when the effect is destoyed
        /// </summary>
        /// <param name="onDeath">Action to be called when the tracking effect has been destroyed</param>
        public void Init(Action<TrackingEffectBase, ITargetTransform> onDeath)
        {
            // cache transform
            _transformCache = transform;

            // The callback replaces the empty default delegate; a null value makes OnDestroy
            // throw.
            this.onDeath = onDeath;

            OnInit();

            // This is set last, so that OnInit runs before the effect counts as initialized.
            initialized = true;
        }

        /// <summary>
        /// For ITrackerEventHandler - (base class)
        /// </summary>
        public void OnInitialized()
        {
        }

        /// <summary>
        /// For ITrackerEventHandler - (base class)
        /// </summary>
        public void OnTrackablesUpdated()
        {
            // update the camera
            if (enabled && updateCamera)
            {
                // run the camera update
                CameraUpdate();
            }
        }
        #endregion

        #region virtual functions

        /// <summary>
        /// Sets the data for this tracking effect instance
        /// </summary>
        /// <param name="data">tracking effect data</param>
        /// <param name="scanningData">scanning effect data</param>
        /// <param name="loadingData">loading effect data</param>
        /// <param name="chapterChangeData">chapter change effect data</param>
        public abstract void SetData(TrackingEffectData data, EffectBehaviorData scanningData, EffectBehaviorData loadingData, EffectBehaviorData chapterChangeData);

        /// <summary>
        /// Called on awake.  Implement this for your own needs
        /// </summary>
        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// Override this to update when the camera moves
        /// </summary>
        protected virtual void OnCameraUpdate()
        {
        }

        /// <summary>
        /// Responsible for cleaning up any varibles when this BaseTrackingEffect is destroyed
        /// </summary>
        protected virtual void CleanUp()
        {
        }
        #endregion

        #region coroutine functions

        /// <summary>
        /// Starts the scanning state
        /// </summary>
        protected abstract IEnumerator OnUpdateScanning();

        /// <summary>
        /// Starts the transition to tracking state
        /// </summary>
        protected abstract IEnumerator OnUpdateTransitionToTracking();

        /// <summary>
        /// Starts the Download loop
        /// </summary>
        protected abstract IEnumerator OnUpdateDownloadStart();

        /// <summary>
        /// Starts the Decompress loop
        /// </summary>
        protected abstract IEnumerator OnUpdateDecompressStart();
        #endregion

        #region protected helper functions

        /// <summary>
        /// Returns the visual range of an effect for the distance of the object camera off the main camera.
        /// Will return a Vector2.zero if this effect must have a parent for the general calculation
        /// Smaller this gets, the closer the effect is away from the edge of the screen
        /// </summary>
        /// <param name="effectSize">Size of the effect</param>
        /// <returns>The visual range of this TrackingEffect from the center of the screen</returns>
        protected Vector2 EffectRangeOnCamera(Vector2 effectSize)
        {
            // get the ranges of the frustum
            Vector2 onFrustumRange = frustumRange;

            // account for the upcoming model scaling
            Vector2 maxRange = effectSize * 0.65f;

            // determine range for clamping
            Vector2 onRange = new Vector2(Mathf.Max(onFrustumRange.x - maxRange.x, 0f), Mathf.Max(onFrustumRange.y - maxRange.y, 0f));

            // Each value is clamped at zero, so an effect larger than the screen gets no room to
            // move.
            return onRange;
        }

        /// <summary>
        /// Gets given an object size the range of which an effect can be drawn on the visual target / parent relative to the target size
        /// Smaller this gets, the closer the effect is away from the edge of the target
        /// </summary>
        /// <param name="effectSize">Size of the effect</param>
        /// <returns>The visual range of this TrackingEffect from the 0,0 of the parent</returns>
        protected Vector2 EffectRangeOnTarget(Vector2 effectSize)
        {
            // account for the upcoming model scaling
            Vector2 maxRange = effectSize * 0.80f;

            // get the bounds of the flex 
            Vector2 targetBounds = new Vector2(target.Size.y != 0f ? targetTransform.lossyScale.z / target.Size.y : 0f, target.Size.x != 0f ? targetTransform.lossyScale.x / target.Size.x : 0f);

            // determine range for clamping
            return new Vector2(Mathf.Max(targetBounds.x - maxRange.x, 0f), Mathf.Max(targetBounds.y - maxRange.y, 0f));
        }

        /// <summary>
        /// Sets the name of the tracking effect with useful info (should not be called from anywhere but this class)
        /// </summary>
        private void SetName()
        {
            if (Application.isEditor)
            {
                // disable state
                if (enabled)
                {
                    // The enabled test chooses the fixed label and the disabled branch the
                    // descriptive one.
                    name = "ITargetTransformData Effect ~ null";
                }
                // normal state
                else
                {
                    name = string.Format("ITargetTransformData Effect ~ \"{0}\"", target == null ? "On Screen" : target.Transform ? target.Transform.name : "Lost");
                }
            }
        }

        /// <summary>
        /// Gets the percent done of the given tracking phase
        /// </summary>
        /// <param name="trackingPhase">phase to get percent done</param>
        /// <returns>the percent done of given phase range (0 - 1)</returns>
        private float GetPercentDone(TrackingPhase trackingPhase)
        {
            switch (trackingPhase)
            {
                case TrackingPhase.Download:
                {
                    // The download percent is read live from IOManager.
                    return IOManager.DownloadPercent;
                }

                case TrackingPhase.Decompress:
                    // Decompress and instantiate report no progress.
                    return 0f;

                case TrackingPhase.Instantiate:
                    return 0f;
            }

            return 0f;
        }
        #endregion
    }
}
