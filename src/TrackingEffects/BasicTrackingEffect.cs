using System.Collections;
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects
{
    /// <summary>
    /// Tracking effect held by the tracking effect prefab.  Scanning shows the scanning effect in front of the camera,
    /// TransitionToTracking moves it onto the found target and ends, DownloadStart shows the loading effect on the target,
    /// DecompressStart replaces it with the chapter changing indicator.
    /// </summary>
    public class BasicTrackingEffect : TrackingEffect<TrackingEffectData, EffectBehaviorData, EffectBehaviorData, EffectBehaviorData>
    {
        /// <summary>
        /// Seconds the effect takes to move from the camera onto a found target
        /// </summary>
        [SerializeField]
        private float transitionTime = 0.5f;

        #region TrackingEffectBase overrides

        /// <summary>
        /// Shows the scanning effect; the base has already put this effect in front of the object camera
        /// </summary>
        protected override IEnumerator OnUpdateScanning()
        {
            if (InstantiateScanningEffect())
            {
                scanningEffect.Activate();
            }

            yield break;
        }

        /// <summary>
        /// Moves the effect from where it was scanning onto the target, then ends it
        /// </summary>
        protected override IEnumerator OnUpdateTransitionToTracking()
        {
            if (targetTransform != null)
            {
                // parenting keeps the world pose, so the move starts where the scanning effect was seen
                transformCache.parent = targetTransform;

                Vector3 startPosition = transformCache.localPosition;
                Quaternion startRotation = transformCache.localRotation;
                Vector3 startScale = transformCache.localScale;

                TimedDelay delay = new TimedDelay(transitionTime);
                while (!delay.finished)
                {
                    delay.Update();
                    transformCache.localPosition = Vector3.Lerp(startPosition, Vector3.zero, delay.delta);
                    transformCache.localRotation = Quaternion.Slerp(startRotation, Quaternion.identity, delay.delta);
                    transformCache.localScale = Vector3.Lerp(startScale, Vector3.one, delay.delta);
                    yield return new WaitForEndOfFrame();
                }
            }

            // found: the scanning effect is done (Tracking destroys this effect)
            state = State.Tracking;
        }

        /// <summary>
        /// Puts the effect on the target and shows the loading effect while the chapter downloads
        /// </summary>
        protected override IEnumerator OnUpdateDownloadStart()
        {
            if (targetTransform != null)
            {
                transformCache.parent = targetTransform;
                transformCache.MakeLocalIdentity();
            }

            if (InstantiateLoadingEffect())
            {
                loadingEffect.Activate();
            }

            yield break;
        }

        /// <summary>
        /// The download is over: the loading effect leaves and the chapter changing indicator is asked for
        /// </summary>
        protected override IEnumerator OnUpdateDecompressStart()
        {
            DestroyEffect(loadingEffect);
            DisplayChapterChangeEffect();

            yield break;
        }
        #endregion
    }
}
