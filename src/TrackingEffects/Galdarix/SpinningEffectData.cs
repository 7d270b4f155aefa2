using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
    /// <summary>
    /// Responsible for containing data on how to create and manipulate spinning meter
    /// </summary>
    [System.Serializable]
    public class SpinningEffectData : EffectBehaviorData
    {
        #region unity inspector variables

        /// <summary>
        /// number of bars
        /// </summary>
        [SerializeField]
        private int defaultNumBars = 8;

        /// <summary>
        /// gets/ sets number of bars
        /// </summary>
        public int numBars
        {
            // All setters are private, so these values come only from serialized defaults or
            // inspector edits.
            get
            {
                // The default of 8 bars also sets the cycle length: 8 × 0.1 s of stagger plus 0.5
                // s of cycle delay gives 1.3 s between waves.
                return defaultNumBars;
            }
            private set
            {
                defaultNumBars = value;
            }
        }

        /// <summary>
        /// Center offset
        /// </summary>
        [SerializeField]
        private float defaultCenterOffset = 12f;

        /// <summary>
        /// gets/ sets center offset
        /// </summary>
        public float centerOffset
        {
            get
            {
                // The radius is in spinTransform local units, at which each bar sits away from the
                // center.
                return defaultCenterOffset;
            }
            private set
            {
                defaultCenterOffset = value;
            }
        }

        /// <summary>
        /// bar animation delay
        /// </summary>
        [SerializeField]
        private float defaultBarAnimDelay = 0.1f;

        /// <summary>
        /// gets/ sets the bar animation delay
        /// </summary>
        public float barAnimDelay
        {
            get
            {
                // This is the stagger between successive bars starting their animation, in
                // seconds.
                return defaultBarAnimDelay;
            }
            private set
            {
                defaultBarAnimDelay = value;
            }
        }

        /// <summary>
        /// bar animation time
        /// </summary>
        [SerializeField]
        private float defaultBarAnimTime = 0.5f;

        /// <summary>
        /// gets/ sets bar animation time
        /// </summary>
        public float barAnimTime
        {
            get
            {
                // One bar's animation runs over this many seconds; zero falls back to one second.
                return defaultBarAnimTime;
            }
            private set
            {
                defaultBarAnimTime = value;
            }
        }

        /// <summary>
        /// Fade time
        /// </summary>
        [SerializeField]
        private float defaultFadeTime = 1f;

        /// <summary>
        /// gets/ sets fade time
        /// </summary>
        public float fadeTime
        {
            get
            {
                // Zero or less makes the fade complete in a single frame.
                return defaultFadeTime;
            }
            private set
            {
                defaultFadeTime = value;
            }
        }

        /// <summary>
        /// delay to start new anim cycle
        /// </summary>
        [SerializeField]
        private float defaultCycleDelay = 0.5f;

        /// <summary>
        /// Gets / Sets cycle delay value
        /// </summary>
        public float cycleDelay
        {
            get
            {
                // This is the extra pause after the last bar's stagger before the next wave
                // begins.
                return defaultCycleDelay;
            }
            private set
            {
                defaultCycleDelay = value;
            }
        }

        /// <summary>
        /// time of one spin
        /// </summary>
        [SerializeField]
        private float defaultSpinTime = 1f;

        /// <summary>
        /// Gets / Sets spin time value
        /// </summary>
        public float spinTime
        {
            get
            {
                // Spin speed is 1/spinTime degrees per second (so 1 means 1°/s); zero stops the
                // spin.
                return defaultSpinTime;
            }
            private set
            {
                defaultSpinTime = value;
            }
        }
        #endregion
    }
}
