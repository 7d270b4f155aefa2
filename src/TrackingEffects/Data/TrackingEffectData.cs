using System;
using Targets;
using UnityEngine;

namespace TrackingEffects.Data
{
    /// <summary>
    /// Data describing a tracking effect and the effect behaviors it uses
    /// </summary>
    public class TrackingEffectData
    {
        /// <summary>
        /// Resource path of the tracking effect prefab
        /// </summary>
        private string Path;

        /// <summary>
        /// Data of the scanning effect
        /// </summary>
        private EffectBehaviorData ScanningData;

        /// <summary>
        /// Data of the loading effect
        /// </summary>
        private EffectBehaviorData LoadingData;

        /// <summary>
        /// Data of the chapter change effect
        /// </summary>
        private EffectBehaviorData ChapterChangeData;

        /// <summary>
        /// Loaded tracking effect prefab
        /// </summary>
        private TrackingEffectBase trackingEffectPrefab;

        /// <summary>
        /// Action called when a created tracking effect is destroyed
        /// </summary>
        private Action<TrackingEffectBase, ITargetTransform> onDeath;

        /// <summary>
        /// Delay of the chapter change indicator
        /// </summary>
        private int ChapterChangeIndicatorDelay = 100;

        /// <summary>
        /// Gets a readable description of this data
        /// </summary>
        public override string ToString()
        {
            // Missing sub-data is printed as empty text instead of throwing.
            return string.Format("[TrackingEffectData: Path={0}, ScanningData={1}, LoadingData={2}, ChapterChangeData={3}]", Path, ScanningData != null ? ScanningData.ToString() : string.Empty, LoadingData != null ? LoadingData.ToString() : string.Empty, ChapterChangeData != null ? ChapterChangeData.ToString() : string.Empty);
        }

        /// <summary>
        /// Loads the tracking effect prefab and sets up the chapter change indicator
        /// </summary>
        /// <param name="onDeath">Action to be called when a created tracking effect has been destroyed</param>
        /// <returns>Whether or not the prefab could be loaded</returns>
        public bool Init(Action<TrackingEffectBase, ITargetTransform> onDeath)
        {
            // The callback is stored before loading so that every effect created later can pass it
            // on.
            this.onDeath = onDeath;

            // load the prefab
            if (!string.IsNullOrEmpty(Path))
            {
                // Without a path the prefab stays null and Init reports false.
                trackingEffectPrefab = Resources.Load<TrackingEffectBase>(Path);
            }

            // set up the chapter change indicator
            if (ChapterChangeData != null)
            {
                // The chapter change effect is created with no parent and no phase completion; the
                // delay is handed to the indicator as given.
                ChapterChangingIndicator.Init(ChapterChangeData.Create(null, null), ChapterChangeIndicatorDelay);
            }

            // Only the prefab decides the result; a missing chapter change effect does not fail
            // Init.
            return trackingEffectPrefab != null;
        }

        /// <summary>
        /// Creates a tracking effect for the given target
        /// </summary>
        /// <param name="target">target of the tracking effect</param>
        /// <returns>The created tracking effect</returns>
        public TrackingEffectBase Create(ITargetTransform target)
        {
            // copy the prefab
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(trackingEffectPrefab.gameObject);
            // Create relies on Init having succeeded; with a null prefab the Instantiate call
            // above throws.
            TrackingEffectBase effect = go.GetComponent<TrackingEffectBase>();

            // set it up while disabled
            effect.enabled = false;
            // The data is set while the effect is disabled, so that OnEnable does not react before
            // the data and callback are in place.
            effect.SetData(this, ScanningData, LoadingData, ChapterChangeData);
            // Init sets initialized; OnEnable registers with the camera only after this.
            effect.Init(onDeath);
            // Setting the target also picks the starting state: TransitionToTracking from
            // scanning, DownloadStart otherwise.
            effect.target = target;
            // Enabling runs OnEnable, which starts scanning only when no target has been set.
            effect.enabled = true;

            return effect;
        }
    }
}
