using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.EffectBehaviors
{
    /// <summary>
    /// Effect behaviorbase type
    /// </summary>
    public abstract class EffectBehaviorBase : MonoBehaviour
    {
        /// <summary>
        /// Sets the required information of the tracking effect including EffectBehaviorData and the IPhaseCompletion
        /// </summary>
        /// <param name="data">effect behavior data</param>
        /// <param name="phaseCompletion">phase completion of the effect</param>
        public abstract void SetData(EffectBehaviorData data, IPhaseCompletion phaseCompletion);

        /// <summary>
        /// Do activate
        /// </summary>
        /// <returns>Whether or not the the activation was handled</returns>
        protected abstract bool DoActivate();

        /// <summary>
        /// Deactivation here
        /// </summary>
        protected abstract void DoDeActivate();

        /// <summary>
        /// Activates this behavior
        /// </summary>
        /// <returns>Whether or not the activation was handled</returns>
        public bool Activate()
        {
            // The flag is set before activating the object, so its OnEnable already sees the
            // effect as activated.
            IsActivated = true;
            if(!gameObject.activeSelf)
            {
                // DoActivate may start coroutines, which need an active object.
                gameObject.SetActive(true);
            }
            return DoActivate();
        }

        /// <summary>
        /// Disables this behavior
        /// </summary>
        public void DeActivate()
        {
            IsActivated = false;
            // Subclasses must cope with being deactivated more than once, here and again from
            // OnDestroy.
            DoDeActivate();
        }

        public bool IsActivated { get; private set; }

        private void OnDestroy()
        {
            // Destroying an object also runs its deactivation, even without an explicit DeActivate
            // call.
            DoDeActivate();
        }
    }
}
