using UnityEngine;
using System.Collections;
using TrackingEffects.Data;
using TrackingEffects;

namespace TrackingEffects.EffectBehaviors
{
	public class ParticleEffect : EffectBehavior<EffectBehaviorData>
	{
		private ParticleSystem emmiter;

        [SerializeField]
        private float startFadingTime = 1f;
        
        [SerializeField]
		private float fadeLength = 1f;

        /// <summary>
		/// gets the size of the individual particles in the emitter - setting changes all particles at once
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public float size
        {
            get
            {
                return emmiter.startSize;
            }
            set
            {
                if (emmiter.startSize != value)
                {
                    emmiter.startSize = value;

                    // The particles are read back and resized because changing startSize only
                    // affects particles emitted afterwards.
                    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[emmiter.particleCount];
                    int particlesCount = emmiter.GetParticles(particles);
                    for (int x = 0; x < particles.Length; x++)
                    {
                        particles[x].size = value;
                    }
                    
                    // Only the first particlesCount entries are written back, in case fewer
                    // particles came back than the array holds.
                    emmiter.SetParticles(particles, particlesCount);
                }
            }
        }

        /// <summary>
		/// starts the particle fade coroutine and starts playing the particle effect
        /// </summary>
        protected override bool DoActivate()
		{
            // The string form of StartCoroutine is used so that StopAllCoroutines in DoDeActivate
            // can end the fade.
            StartCoroutine("UpdateParticle");
            emmiter.Play ();
			return true;
		}

        /// <summary>
        /// Clears the particle system and stops the particle coroutines
        /// </summary>
        protected override void DoDeActivate ()
		{
            StopAllCoroutines();
            emmiter.Stop ();
            emmiter.Clear ();
		}

        /// <summary>
        /// Updates the particle.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator UpdateParticle()
        {
            // Reading renderer.material gives this emitter its own material instance, so the alpha
            // fade leaves other emitters unchanged.
            Material particalMat = this.emmiter.renderer.material;

            yield return new WaitForSeconds(startFadingTime);
            // Emission stops before the fade, so particles already alive fade out and no new ones
            // appear.
            emmiter.Stop();

            TimedDelay fadeTime = new TimedDelay(fadeLength);
            while (!fadeTime.finished)
            {
                fadeTime.Update();
                float delta = fadeTime.delta;

                // _Alpha goes from 1 down to 0 as the delay runs; at a delta of 0.25 it is set to
                // 0.75.
                particalMat.SetFloat("_Alpha", 1 - delta);
                yield return new WaitForEndOfFrame();
            }

            emmiter.Clear();
            // When the fade ends the whole effect object is destroyed, so it is used once per
            // activation.
            Destroy(this.gameObject);
        }
        
        #region MonoBehaviour
		void Awake()
		{		
			emmiter = this.GetComponent<ParticleSystem>();
		}
		#endregion
	}
}
