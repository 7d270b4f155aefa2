using TrackingEffects.Data;
using UnityEngine;
using Utilities;

namespace TrackingEffects.EffectBehaviors
{
    /// <summary>
    /// Base effect behavior that is called when a given context is active
    /// </summary>
    /// <typeparam name="Tdata">The type of EffectBehaviorData this effect will use.  The template must be derived from the EffectBehaviorData class</typeparam>
    public abstract class EffectBehavior<Tdata> : EffectBehaviorBase where Tdata : EffectBehaviorData
    {
        /// <summary>
        /// data
        /// </summary>
        [SerializeField]
        private Tdata d;

        /// <summary>
        /// gets/ sets effect data
        /// </summary>
        protected Tdata data
        {
            get
            {
                return d;
            }
            private set
            {
                d = value;
            }
        }

        /// <summary>
        /// Gets the phase completion of the tracking effect
        /// </summary>
        public IPhaseCompletion PhaseCompletion { get; private set; }

        /// <summary>
        /// Sets the data required for this effect behavior
        /// </summary>
        /// <param name="data">effect behavior data</param>
        /// <param name="phaseCompletion">phase completion of the effect</param>
        public override void SetData(EffectBehaviorData data, IPhaseCompletion phaseCompletion)
        {
            // validation
            if (data != null && data.GetType() != typeof(Tdata))
            {
                // A mismatch leaves both the data and PhaseCompletion unchanged.
                Log.Error(string.Format("EffectBehavior<{0}>: SetData: Could not convert data type {1} to {0}", typeof(Tdata).Name, data.GetType().Name), null);
                return;
            }

            // set data
            this.data = (Tdata)data;
            // The phase completion lets the effect read the owning tracking effect's progress.
            PhaseCompletion = phaseCompletion;
        }
    }
}
