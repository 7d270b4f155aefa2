using System.Collections;
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
    /// <summary>
    /// Responsible for initiating and controlling a spinning meter (a meter that spins and shows the tracking progress) 
    /// </summary>
    public class SpinningEffectBehavior : EffectBehaviors.EffectBehavior<SpinningEffectData>
    {
        /// <summary>
        /// Original bar gameobject
        /// </summary>
        [SerializeField]
        private GameObject origionalBar;

        /// <summary>
        /// animation clip
        /// </summary>
        [SerializeField]
        private AnimationClip animationClip;

        private UIPanel panel;
        private bool dead;

        /// <summary>
        /// spin transform object
        /// </summary>
        [SerializeField]
        private Transform spinTransform;

        /// <summary>
        /// Bars
        /// </summary>
        private GameObject[] bars = new GameObject[0];
        #region unity overrides

        /// <summary>
        /// Activates the spin effect
        /// </summary>
        protected override bool DoActivate()
        {
            // we are null
            if (data == null)
            {
                // Without data there is nothing to build, so the object is hidden and the
                // activation is reported as not handled.
                gameObject.SetActive(false);
                return false;
            }

            // we have data

            // clean up anything we do not finish doing when we get deactivated
            foreach (var bar in bars)
            {
                // Bars left over from an earlier activation are destroyed before the array is
                // replaced, so repeated activation never stacks a second set of spokes.
                Destroy(bar);
            }

            // get panel and build
            panel = GetComponent<UIPanel>();

            // Spokes must exist before PlayEffect starts, because SampleAfterDelay indexes into
            // bars by bar number.
            BuildSpokes();

            // set to target fade
            panel.alpha = 0.01f;
            // Alpha starts just above zero; Fade steps toward 1 until it lands there exactly,
            // which Clamp01 guarantees.
            StartCoroutine("Fade", true);
            // Coroutines are started by name so that ShutDown can stop Fade by name and
            // StopAllCoroutines can end them all.
            StartCoroutine("PlayEffect");
            StartCoroutine("Spin");
            return true;
        }

        /// <summary>
        /// Starts shutting down the spin effect
        /// </summary>
        protected override void DoDeActivate()
        {
            // The dead flag makes shutdown happen once; a coroutine cannot be started on an
            // inactive object, so an inactive effect is left alone.
            if (!dead && gameObject.activeInHierarchy)
            {
                dead = true;
                StartCoroutine("ShutDown");
            }
        }

        /// <summary>
        /// Shuts doen the spin effect, and destroys the game object
        /// </summary>
        /// <returns> IEnumerator</returns>
        private IEnumerator ShutDown()
        {
            // The running fade-in is stopped first, otherwise both fades would push alpha in
            // opposite directions and the fade-out might never reach zero.
            StopCoroutine("Fade");
            yield return StartCoroutine("Fade", false);

            // stop all coroutines
            StopAllCoroutines();

            // The object is destroyed only after the fade-out has reached zero alpha.
            Destroy(gameObject);
        }

        /// <summary>
        /// Fades in/ out the spin effect
        /// </summary>
        /// <param name="fadeIn">true = fade in/ false = fade out</param>

        /// <returns> IEnumerator</returns>
        private IEnumerator Fade(bool fadeIn)
        {
            float targetFade = fadeIn ? 1f : 0f;
            float direction = fadeIn ? 1f : -1f;

            // A fadeTime of zero makes fadeSpeed infinite; the clamp then jumps alpha straight to
            // the target in one frame. For example, with fadeTime 1 and 0.02 s frames, each frame
            // changes alpha by 0.02.
            float fadeSpeed = 1f / data.fadeTime;

            // The exact comparison ends the loop because Clamp01 pins alpha to exactly 0 or 1 once
            // it passes either one.
            while (panel.alpha != targetFade)
            {
                panel.alpha = Mathf.Clamp01(panel.alpha + (Time.deltaTime * fadeSpeed * direction));

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Spins the spin effect
        /// </summary>
        /// <returns> IEnumerator</returns>
        private IEnumerator Spin()
        {
            // our current angle
            float currentAngle = 0f;

            // exit parameters
            float oneOverTime = data.spinTime != 0f ? 1f / data.spinTime : 0f;

            // loop while we are turned on
            while (enabled)
            {
                // a tool to modify it
                if (Application.isEditor)
                {
                    // In the editor the rate is read again each frame so that spinTime can be
                    // tuned live in the inspector.
                    oneOverTime = data.spinTime != 0f ? 1f / data.spinTime : 0f;
                }

                // spin some
                currentAngle += Time.deltaTime * oneOverTime;

                // fix the angle
                while (currentAngle > 360f)
                {
                    // Wrapping keeps the angle within 0 to 360 so float precision does not drift
                    // over a long spin; the loops also cope with a step larger than a full turn.
                    currentAngle -= 360f;
                }

                // A negative spinTime turns the spin backwards, so negative angles are wrapped up
                // as well.
                while (currentAngle < 0f)
                {
                    currentAngle += 360f;
                }

                // set the angle
                spinTransform.localRotation = Quaternion.Euler(Vector3.forward * currentAngle);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Plays the effect
        /// </summary>
        private IEnumerator PlayEffect()
        {
            // loop while we are on
            while (enabled)
            {
                // for each bar
                for (int barIt = 0; barIt < data.numBars; barIt++)
                {
                    // Every bar gets its own coroutine; its index sets the start delay, so the
                    // bars light up in sequence.
                    StartCoroutine("SampleAfterDelay", barIt);
                }

                // wait some time until we can start up again
                yield return new WaitForSeconds((data.barAnimDelay * data.numBars) + data.cycleDelay);
            }
        }

        /// <summary>
        /// Samples the animation after a given delay
        /// </summary>
        /// <param name="index">index of the delay</param>

        private IEnumerator SampleAfterDelay(int index)
        {
            // The index must be below bars.Length; this holds because bars is rebuilt from the
            // same numBars used by PlayEffect.
            GameObject go = bars[index];

            // convert the percent to a time
            float startDelay = index * data.barAnimDelay;
            // A barAnimTime of zero falls back to a scale of 1, so the animation then takes one
            // second instead of dividing by zero.
            float timeScale = data.barAnimTime != 0f ? 1f / data.barAnimTime : 1f;

            // length of the animation
            float animLength = animationClip.length;

            // wait some time (we do this to create a waterfall effect)
            yield return new WaitForSeconds(startDelay);

            // The percent is clamped to exactly 1, which makes the exact test below a safe exit.
            // With barAnimTime 0.5 the clip plays through in 0.5 s.
            float currentPercent = 0f;

            // sample the animation based upon the percent
            while (currentPercent != 1f)
            {
                // convert to percent
                currentPercent = Mathf.Min(currentPercent + (Time.deltaTime * timeScale), 1f);

                // sample the animation
                go.SampleAnimation(animationClip, currentPercent * animLength);

                yield return new WaitForEndOfFrame();
            }
        }
        #endregion

        #region functions

        /// <summary>
        /// Builds the bars around the center of the spin transform
        /// </summary>
        private void BuildSpokes()
        {
            // bars rotation
            float angleBetweenBars = data.numBars > 0 ? 360f / data.numBars : 0f;

            // A numBars of zero gives an empty array and no spokes; a negative numBars throws
            // here.
            bars = new GameObject[data.numBars];

            // loop for the amount of bars we need
            for (int i = 0; i < data.numBars; i++)
            {
                // generate the name
                string barName = string.Format("Bar {0}", i);

                // generate the game object
                Transform barTransform = GenerateBarGo(barName);

                // rotate it around the center
                barTransform.Rotate(i * angleBetweenBars * -Vector3.forward, Space.Self);

                // move it to the position away from the center
                barTransform.Translate(data.centerOffset * Vector3.up, Space.Self);

                // Each bar is turned by i times 360/numBars and then pushed out along its own up
                // axis. For example, 8 bars are spaced 45° apart at a radius of centerOffset.
                bars[i] = barTransform.gameObject;
            }
        }

        /// <summary>
        /// Generates the bar game object
        /// </summary>
        /// <param name="name">Name of the bar go</param>
        private Transform GenerateBarGo(string name)
        {
            // copy the original bar
            GameObject go = (GameObject)Instantiate(origionalBar);

            // rename it
            go.name = name;

            // set the parent
            go.transform.parent = spinTransform;

            // make the transform identity
            go.transform.MakeLocalIdentity();

            // The template bar may be kept inactive in the prefab, so each copy is switched on
            // explicitly.
            go.SetActive(true);

            // The transform is returned so the caller can place the bar relative to spinTransform.
            return go.transform;
        }
        #endregion
    }
}
