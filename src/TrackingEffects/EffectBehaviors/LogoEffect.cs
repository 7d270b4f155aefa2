using System.Collections;
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.EffectBehaviors
{
    /// <summary>
    /// EffectBehavior which controls a logo effect
    /// </summary>
    public class LogoEffect : EffectBehavior<EffectBehaviorData>
    {
        /// <summary>
        /// Internal class representing a logo state
        /// </summary>
        [System.Serializable]
        private class State
        {
            #region public variables

            /// <summary>
            /// Gets the duration of the logo state
            /// </summary>
            public float Duration
            {
                // The duration is in seconds and is handed to TimedDelay.
                get { return duration; }
            }

            /// <summary>
            /// Gets the download percentage of the threshold to actually start the effect
            /// </summary>
            public float WaitForDownloadPercent
            {
                // This value is exposed but not used by DoUpdate.
                get { return waitForDownloadPercent; }
            }

            /// <summary>
            /// Gets whether or not to wait for the (devDefined) scanning effect effects to be completed before starting the effect
            /// </summary>
            public bool WaitForScanEffectFinished
            {
                get { return waitForScanEffectFinished; }
            }

            /// <summary>
            /// Gets the starting alpha of the effect
            /// </summary>
            public float StartAlpha
            {
                get { return startAlpha; }
            }

            /// <summary>
            /// Gets the target alpha of the effect
            /// </summary>
            public float TargetAlpha
            {
                get { return targetAlpha; }
            }

            /// <summary>
            /// Sets the internal alpha variable
            /// </summary>
            public float Alpha
            {
                set
                {
                    alpha = value;
                    for (int i = 0; i < materials.Length; i++)
                    {
                        // The alpha is written into the cached colors, so Reset must run first, or
                        // colors is null.
                        colors[i].a = alpha;
                        // This sets material.color on a shared asset, so every user of the
                        // material sees the change.
                        materials[i].color = colors[i];
                    }
                }
                get { return alpha; }
            }
            #endregion

            #region private variables

            /// <summary>
            /// The percent downloaded required to start the logo state
            /// </summary>
            [SerializeField, Range(0,1)]
            private float waitForDownloadPercent;

            /// <summary>
            /// Determines whether or not the logo state needs to wait for the (devDefined) scanning effect to be done
            /// </summary>
            [SerializeField]
            private bool waitForScanEffectFinished;

            /// <summary>
            /// The duration of the logo state
            /// </summary>
            [SerializeField]
            private float duration = 1f;

            /// <summary>
            /// The starting alpha of the effect
            /// </summary>
            [SerializeField, Range(0,1)]
            private float startAlpha;

            /// <summary>
            /// The ending alpha of the effect
            /// </summary>
            [Range(0,1), SerializeField]
            private float targetAlpha = 1f;

            /// <summary>
            /// Materials that this logo effect uses
            /// </summary>
            [SerializeField]
            private Material[] materials = new Material[0];

            /// <summary>
            /// Gets the internal alpha value
            /// </summary>
            private float alpha;

            /// <summary>
            /// Cached array of colors
            /// </summary>
            private Color[] colors;
            #endregion
            
            /// <summary>
            /// Resets the materials on the logo state
            /// </summary>
            public void Reset()
            {
                // Each material's color is captured with alpha forced to zero, so every state
                // starts invisible.
                colors = new Color[materials.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    colors[i] = materials[i].color;
                    colors[i].a = 0f;
                    materials[i].color = colors[i];
                }
            }
        }

        /// <summary>
        /// Gets the cached target
        /// </summary>
        [System.NonSerialized]
        public Target target;

        /// <summary>
        /// Contained states
        /// </summary>
        [SerializeField]
        private State[] states = new State[0];

        /// <summary>
        /// Set when the on screen effect completes
        /// </summary>
        [System.NonSerialized]
        public bool doneWithOnScreenEffect = false;

        /// <summary>
        /// Runs the do update coroutine
        /// </summary>
        protected override bool DoActivate()
        {
            // Activating twice starts a second DoUpdate that runs alongside the first.
            StartCoroutine("DoUpdate");
            return true;
        }

        /// <summary>
        /// Stops the updating coroutine
        /// </summary>
        protected override void DoDeActivate()
        {
            // This stops only DoUpdate; the alpha stays at whatever value it last reached.
            StopCoroutine("DoUpdate");
        }

        /// <summary>
        /// Coroutine which updates the state of the logo effect
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator DoUpdate()
        {
            // loop for each state
            int currentStateIndex = 0;
            // The states play one after another in array order; an empty array destroys the object
            // at once.
            while (currentStateIndex < states.Length)
            {
                State currState = states[currentStateIndex];
                currState.Reset();

                // TimedDelay provides a delta from 0 to 1 across Duration.
                TimedDelay delay = new TimedDelay(currState.Duration);

                // lerp in the alpha
                do
                {
                    delay.Update();
                    // Alpha is lerped from StartAlpha to TargetAlpha, so a state can fade in as
                    // well as out.
                    currState.Alpha = Mathf.Lerp(currState.StartAlpha, currState.TargetAlpha, delay.delta);
                    // The do-while runs at least one frame, even when the duration is zero.
                    yield return new WaitForEndOfFrame();
                } while (!delay.finished);

                // wait for the scanning effect finish
                while (!doneWithOnScreenEffect && currState.WaitForScanEffectFinished)
                {
                    // This waits without a limit until doneWithOnScreenEffect is set elsewhere.
                    yield return new WaitForEndOfFrame();
                }

                // Materials keep their final alpha when the next state begins.
                currentStateIndex++;
            }

            // destroy the object
            Destroy(gameObject);
        }
    }
}
