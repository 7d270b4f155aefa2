using TrackingEffects.Data;
using TrackingEffects.EffectBehaviors;
using UnityEngine;
using Utilities;

namespace TrackingEffects
{
    /// <summary>
    /// Effect that displays on screen during the various tracking states DownloadStart,
    /// DecompressStart, InstantiateStart, and Tracking
    /// </summary>
    /// <typeparam name="Tdata">The type of data this effect will use that is derived from the TrackingEffectData class</typeparam>
    /// <typeparam name="TscanningData">The type of data the 'loading at the start' effect will use that is derived from the EffectBehaviorData class</typeparam>
    /// <typeparam name="TloadingData">The type of data the 'loading artwork' effect will use that is derived from the EffectBehaviorData class</typeparam>
    /// <typeparam name="TChapterChangingData">The type of data the 'chapter changing' effect will use that is derived from the EffectBehaviorData class</typeparam>
    public abstract class TrackingEffect<Tdata, TscanningData, TloadingData, TChapterChangingData> : TrackingEffectBase
        where Tdata : TrackingEffectData
        where TscanningData : EffectBehaviorData
        where TloadingData : EffectBehaviorData
        where TChapterChangingData : EffectBehaviorData
    {
        #region private variables

        /// <summary>
        /// The scanning data
        /// </summary>
        private TscanningData scanningData;

        /// <summary>
        /// The loading data
        /// </summary>
        private TloadingData loadingData;
        #endregion

        #region protected properties
        /// <summary>
        /// Gets the effect used during the scanning of an image target
        /// </summary>
        protected EffectBehavior<TscanningData> scanningEffect { get; private set; }

        /// <summary>
        /// Gets the effect used during the loading of artwork after the visual target is set
        /// </summary>
        protected EffectBehavior<TloadingData> loadingEffect { get; private set; }

        /// <summary>
        /// Gets the data of this tracking effect type
        /// </summary>
        protected Tdata data { get; private set; }
        #endregion

        #region virtual overrides

        /// <summary>
        /// Sets the data for this tracking effect instance
        /// </summary>
        /// <param name="data">tracking effect data</param>
        /// <param name="scanningData">scanning talk data</param>
        /// <param name="loadingData">loading talk data</param>
        /// <param name="chapterChangeData">chapter change talk data</param>
        public override void SetData(TrackingEffectData data, EffectBehaviorData scanningData, EffectBehaviorData loadingData, EffectBehaviorData chapterChangeData)
        {
            // validation
            if (data != null && data.GetType() != typeof(Tdata))
            {
                // The exact type must match; a derived data type is rejected as well, and all
                // fields are left unchanged.
                Log.Error(string.Format("TrackingEffect<{0}, {1}, {2}, {3}>: SetData: Could not convert TrackingEffect type {4} to {0}.", typeof(Tdata).Name, typeof(TscanningData), typeof(TloadingData), typeof(TChapterChangingData), data.GetType().Name), null);
                return;
            }

            if (scanningData != null && scanningData.GetType() != typeof(TscanningData))
            {
                // On a mismatch nothing is assigned, not even the already checked main data.
                Log.Error(string.Format("TrackingEffect<{0}, {1}, {2}, {3}>: SetData: Could not convert EffectBehaviorData type {4} to {1} for the scanning data.", typeof(Tdata).Name, typeof(TscanningData), typeof(TloadingData), typeof(TChapterChangingData), scanningData.GetType().Name), null);
                return;
            }

            if (loadingData != null && loadingData.GetType() != typeof(TloadingData))
            {
                // Loading data that fails this check also leaves all earlier data unassigned.
                Log.Error(string.Format("TrackingEffect<{0}, {1}, {2}, {3}>: SetData: Could not convert EffectBehaviorData type {4} to {2} for the loading data.", typeof(Tdata).Name, typeof(TscanningData), typeof(TloadingData), typeof(TChapterChangingData), loadingData.GetType().Name), null);
                return;
            }

            // set in correct type
            this.data = (Tdata)data;
            // Null data passes the checks and clears the stored value.
            this.scanningData = (TscanningData)scanningData;
            // The chapter change data is checked by type only through its generic parameter and is
            // not stored here.
            this.loadingData = (TloadingData)loadingData;
        }
        #endregion

        #region protected helper functions

        /// <summary>
        /// Instantiates the effect that is shown while the scanning for and target and getting it's initialization data
        /// </summary>
        protected bool InstantiateScanningEffect()
        {
            // no effect to instantiate
            if (scanningData == null)
            {
                // Without scanning data there is no effect, and false is reported.
                return false;
            }

            // destroy old effect
            DestroyEffect(scanningEffect);

            // live it!
            scanningEffect = (EffectBehavior<TscanningData>)scanningData.Create(transform, this);

            // The cast throws if the prefab's behavior is not an EffectBehavior of TscanningData.
            return scanningEffect != null;
        }

        /// <summary>
        /// Instantiates the effect that is shown while the loading the target artwork
        /// </summary>
        protected bool InstantiateLoadingEffect()
        {
            // no effect to instantiate
            if (loadingData == null)
            {
                return false;
            }

            // destroy old effect
            DestroyEffect(loadingEffect);

            // live it!
            loadingEffect = (EffectBehavior<TloadingData>)loadingData.Create(transform, this);

            // The same rules apply here as for the scanning effect: the cast must fit, and null
            // means the prefab could not be made.
            return loadingEffect != null;
        }

        /// <summary>
        /// Displays the effect that is shown when a chapter change has occured
        /// </summary>
        protected void DisplayChapterChangeEffect()
        {
            // Removal from the indicator happens in CleanUp, which also runs on destroy.
            ChapterChangingIndicator.AddSubscriber(this);
        }
        #endregion

        #region TrackingEffectBase overrides

        /// <summary>
        /// Responsible for cleaning up any varibles when this BaseTrackingEffect is destroyed
        /// </summary>
        protected override void CleanUp()
        {
            // we are subscribed to the ChapterChangingIndicator
            ChapterChangingIndicator.RemoveSubscriber(this);

            // die visual effect!
            if (scanningEffect != null && scanningEffect.gameObject != null)
            {
                // Destroy is deferred, so the reference is cleared at once to keep later calls
                // from using it.
                Object.Destroy(scanningEffect.gameObject);
                scanningEffect = null;
            }

            if (loadingEffect != null && loadingEffect.gameObject != null)
            {
                Object.Destroy(loadingEffect.gameObject);
                loadingEffect = null;
            }
        }

        /// <summary>
        /// Deactivates then destroys the game object of a provided effect base
        /// </summary>
        /// <param name="effect">effect that needs to be destroyed</param>
        protected void DestroyEffect(EffectBehaviorBase effect)
        {
            if (effect != null)
            {
                // DeActivate runs first so the effect can begin its own shutdown before the object
                // is destroyed.
                effect.DeActivate();

                // die
                if (effect.gameObject != null)
                {
                    // Destroy takes effect at the end of the frame, so an effect's own shutdown
                    // coroutine does not get to finish here.
                    Destroy(effect.gameObject);
                }
            }
        }
        #endregion
    }
}
