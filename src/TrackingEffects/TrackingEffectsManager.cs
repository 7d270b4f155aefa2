using System;
using System.Collections.Generic;
using System.Linq;
using Targets;
using TrackingEffects.Data;
using Utilities;

namespace TrackingEffects
{
    /// <summary>
    /// Owns the tracking effects while in AR: the scanning effect shown while nothing is tracked, and one loading effect
    /// per target whose chapter is downloading or being prepared.  Targets report to it through ITrackingEffectsCallbacks.
    /// </summary>
    public class TrackingEffectsManager : ITrackingEffectsCallbacks
    {
        #region private variables

        /// <summary>
        /// Data of the tracking effect (from the configuration)
        /// </summary>
        private TrackingEffectData trackingEffectData;

        /// <summary>
        /// Whether any target is being tracked
        /// </summary>
        [NonSerialized]
        private Func<bool> anyTargetsTracked = () => false;

        /// <summary>
        /// Whether the application is in the AR state
        /// </summary>
        [NonSerialized]
        private bool inAR;

        /// <summary>
        /// The effect shown on screen while scanning, null when there is none
        /// </summary>
        [NonSerialized]
        private TrackingEffectBase scanningEffect;

        /// <summary>
        /// Loading effect of each target
        /// </summary>
        [NonSerialized]
        private Dictionary<ITargetTransform, TrackingEffectBase> targetEffects = new Dictionary<ITargetTransform, TrackingEffectBase>();

        /// <summary>
        /// Every effect alive, including a scanning effect still moving onto its target
        /// </summary>
        [NonSerialized]
        private List<TrackingEffectBase> effects = new List<TrackingEffectBase>();

        /// <summary>
        /// Target last found or last started downloading; the decompress callbacks, which take no target, refer to it
        /// when no effect is decompressing
        /// </summary>
        [NonSerialized]
        private ITargetTransform currentTarget;
        #endregion

        #region functions

        /// <summary>
        /// Loads the tracking effect and hands out the callbacks the target manager registers
        /// </summary>
        /// <param name="anyTargetsTracked">tells whether any target is being tracked</param>
        /// <param name="appStateChanged">to be called on application state changes</param>
        /// <param name="trackingFound">to be called after a target has been found and activated</param>
        /// <returns>Whether the effects could be set up; the out values are null if not</returns>
        public bool Init(Func<bool> anyTargetsTracked, out ApplicationManager.ApplicationStateChanged appStateChanged, out Action<IARTarget> trackingFound)
        {
            appStateChanged = null;
            trackingFound = null;

            if (trackingEffectData == null)
            {
                Log.Warning("TrackingEffectsManager: Init: No tracking effect data, no tracking effects will be shown.");
                return false;
            }

            if (!trackingEffectData.Init(EffectDied))
            {
                Log.Error("TrackingEffectsManager: Init: Could not load the tracking effect of " + trackingEffectData);
                return false;
            }

            if (anyTargetsTracked != null)
            {
                this.anyTargetsTracked = anyTargetsTracked;
            }

            appStateChanged = ApplicationStateChanged;
            trackingFound = TrackingFound;
            return true;
        }

        /// <summary>
        /// Entering AR shows the scanning effect if nothing is tracked; leaving it removes every effect
        /// </summary>
        private void ApplicationStateChanged(ApplicationManager.ApplicationState oldState, ApplicationManager.ApplicationState newState)
        {
            inAR = newState == ApplicationManager.ApplicationState.AR;

            if (inAR)
            {
                if (!anyTargetsTracked())
                {
                    ShowScanningEffect();
                }
            }
            else
            {
                RemoveAllEffects();
            }
        }

        /// <summary>
        /// A target was found: the scanning effect moves onto it
        /// </summary>
        private void TrackingFound(IARTarget target)
        {
            ITargetTransform targetTransform = target as ITargetTransform;
            if (targetTransform == null)
            {
                return;
            }

            currentTarget = targetTransform;

            if (IsAlive(scanningEffect))
            {
                // it runs TransitionToTracking and ends itself; a new one is made when scanning starts again
                TrackingEffectBase effect = scanningEffect;
                scanningEffect = null;
                effect.target = targetTransform;
            }
        }

        /// <summary>
        /// Shows the scanning effect unless it is already shown
        /// </summary>
        private void ShowScanningEffect()
        {
            if (!IsAlive(scanningEffect))
            {
                scanningEffect = CreateEffect(null);
            }
        }

        /// <summary>
        /// Creates an effect for the target; with no target it starts scanning, otherwise it starts at DownloadStart
        /// </summary>
        private TrackingEffectBase CreateEffect(ITargetTransform target)
        {
            TrackingEffectBase effect = trackingEffectData.Create(target);
            effects.Add(effect);
            return effect;
        }

        /// <summary>
        /// Gets the living effect of the target, creating one if asked
        /// </summary>
        private TrackingEffectBase GetTargetEffect(ITargetTransform target, bool create)
        {
            TrackingEffectBase effect;
            if (targetEffects.TryGetValue(target, out effect) && IsAlive(effect))
            {
                return effect;
            }

            targetEffects.Remove(target);
            if (!create)
            {
                return null;
            }

            effect = CreateEffect(target);
            targetEffects[target] = effect;
            return effect;
        }

        /// <summary>
        /// Deactivates and destroys an effect
        /// </summary>
        private void RemoveEffect(TrackingEffectBase effect)
        {
            effects.Remove(effect);

            if (IsAlive(effect))
            {
                effect.Deactivate();
                UnityEngine.Object.Destroy(effect.gameObject);
            }
        }

        /// <summary>
        /// Removes every effect
        /// </summary>
        private void RemoveAllEffects()
        {
            foreach (TrackingEffectBase effect in effects.ToArray())
            {
                RemoveEffect(effect);
            }

            effects.Clear();
            targetEffects.Clear();
            scanningEffect = null;
            currentTarget = null;
        }

        /// <summary>
        /// Called when a created effect is destroyed: forget it
        /// </summary>
        private void EffectDied(TrackingEffectBase effect, ITargetTransform target)
        {
            effects.Remove(effect);

            if (ReferenceEquals(scanningEffect, effect))
            {
                scanningEffect = null;
            }

            TrackingEffectBase targetEffect;
            if (target != null && targetEffects.TryGetValue(target, out targetEffect) && ReferenceEquals(targetEffect, effect))
            {
                targetEffects.Remove(target);
            }
        }

        /// <summary>
        /// Whether the effect exists and has not been destroyed
        /// </summary>
        private static bool IsAlive(TrackingEffectBase effect)
        {
            return effect != null;
        }
        #endregion

        #region ITrackingEffectsCallbacks

        /// <summary>
        /// The target's chapter started downloading: its effect shows the loading effect
        /// </summary>
        public void ChapterStartedDownloading(IChapterData target)
        {
            if (target == null)
            {
                return;
            }

            currentTarget = target;

            TrackingEffectBase effect = GetTargetEffect(target, false);
            if (effect != null)
            {
                // back to DownloadStart for the new download
                effect.target = target;
            }
            else
            {
                GetTargetEffect(target, true);
            }
        }

        /// <summary>
        /// The target's chapter is downloaded: its effect moves on to decompressing
        /// </summary>
        public void ChapterIsDoneDownloading(IChapterData target)
        {
            TrackingEffectBase effect = target != null ? GetTargetEffect(target, false) : null;
            if (effect != null)
            {
                effect.DecompressStart();
            }
        }

        /// <summary>
        /// A chapter change is taking longer than the indicator delay: the decompressing effects (or the current
        /// target's effect) show the chapter changing indicator
        /// </summary>
        public void ChapterStartedDecompressing()
        {
            List<TrackingEffectBase> decompressing = DecompressingEffects();
            if (decompressing.Count == 0)
            {
                if (currentTarget == null)
                {
                    Log.Debug("TrackingEffectsManager: ChapterStartedDecompressing: No target to show the chapter change on.");
                    return;
                }

                decompressing.Add(GetTargetEffect(currentTarget, true));
            }

            foreach (TrackingEffectBase effect in decompressing)
            {
                effect.DecompressStart();
            }
        }

        /// <summary>
        /// The chapter is ready to be shown: the decompressing effects are done
        /// </summary>
        public void ChapterDoneDecompressing()
        {
            foreach (TrackingEffectBase effect in DecompressingEffects())
            {
                RemoveTargetEffect(effect.target);
            }
        }

        /// <summary>
        /// The target is no longer tracked: its effects go, and scanning starts again if nothing is tracked
        /// </summary>
        public void TargetIsDeActive(ITargetTransform target)
        {
            if (target != null)
            {
                RemoveTargetEffect(target);

                // a scanning effect still moving onto it
                foreach (TrackingEffectBase effect in effects.Where(e => IsAlive(e) && e.target == target).ToArray())
                {
                    RemoveEffect(effect);
                }

                if (currentTarget == target)
                {
                    currentTarget = null;
                }
            }

            if (inAR && !anyTargetsTracked())
            {
                ShowScanningEffect();
            }
        }
        #endregion

        #region helper functions

        /// <summary>
        /// The living target effects in the decompress phase
        /// </summary>
        private List<TrackingEffectBase> DecompressingEffects()
        {
            return targetEffects.Values.Where(e => IsAlive(e) && e.Phase == TrackingPhase.Decompress).ToList();
        }

        /// <summary>
        /// Removes the loading effect of the target
        /// </summary>
        private void RemoveTargetEffect(ITargetTransform target)
        {
            TrackingEffectBase effect;
            if (target != null && targetEffects.TryGetValue(target, out effect))
            {
                targetEffects.Remove(target);
                RemoveEffect(effect);
            }
        }
        #endregion
    }
}
