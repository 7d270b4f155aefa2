/*
 * Adds noise-driven velocity to this object's particles on every update, and can also damp all
 * particle velocities. Activation builds a LibNoise Perlin generator from the frequency,
 * lacunarity, gain, octave, seed and quality fields. That generator is sampled three times per
 * particle to get an x, y and z push. Activation must run before updates, because pnoise is
 * created there.
 */
using UnityEngine;
using LibNoise.Unity.Generator;
using LibNoise.Unity;

public abstract class TurbulenceFieldBehaviorImpl : BehaviorBase {
	public float amp = 1.0f;
	public Vector3 freq = new Vector3(1f, 1f, 1f);
	public Vector3 offset = new Vector3(0f, 0f, 0f);
	public float speed = 1.0f;
	public bool conserveMomentum;
	public float momentumFactor = 1f;
   
	public double initialFrequency = 1.0d;
	public double lacunarity = 2.0d;
	public double gain = 0.5d;
	public int octaves = 2;
	public int seed = 0;
	public QualityMode quality = QualityMode.Medium;
   
	public Vector3 advancedOffset = new Vector3(0f, 100.35f, 215.35f);
   
	private Perlin pnoise;
   
	protected override void ActivateBehavior()
	{
		base.ActivateBehavior ();
		pnoise = new Perlin (initialFrequency, lacunarity, gain, octaves, seed, quality);
	}
   
	public override void UpdateBehavior() {
		// Without a ParticleSystem on this object, the update does nothing.
		if(gameObject.GetComponent<ParticleSystem>() == null) return;
		// Turbulence runs before damping, so this frame's push is damped in the same frame.
		doTurbulence ();
		if (conserveMomentum)
			doConserveMomentum ();
	}
   
	private void doTurbulence() {
		ParticleSystem.Particle[] particles;
		particles = new ParticleSystem.Particle[particleSystem.particleCount];
		int count = particleSystem.GetParticles(particles);
		int i = 0;
		while (i < count)
		{
			Vector3 p = particles[i].position;
			// Each sample uses the particle position scaled by freq, shifted by offset and by
			// speed * time to animate the field. One advancedOffset component is added to all
			// three coordinates, so the x, y and z samples come from different parts of the field.
			double noiseX = pnoise.GetValue(speed*Time.time + freq.x * p.x + offset.x + advancedOffset.x,
			                                 speed*Time.time + freq.y * p.y + offset.y + advancedOffset.x,
			                                 speed*Time.time + freq.z * p.z + offset.z + advancedOffset.x);
           
			double noiseY = pnoise.GetValue(speed*Time.time + freq.x * p.x + offset.x + advancedOffset.y,
			                                 speed*Time.time + freq.y * p.y + offset.y + advancedOffset.y,
			                                 speed*Time.time + freq.z * p.z + offset.z + advancedOffset.y);
           
			double noiseZ = pnoise.GetValue(speed*Time.time + freq.x * p.x + offset.x + advancedOffset.z,
			                                 speed*Time.time + freq.y * p.y + offset.y + advancedOffset.z,
			                                 speed*Time.time + freq.z * p.z + offset.z + advancedOffset.z);
           
			Vector3 currentTurb = new Vector3((float)noiseX,(float)noiseY,(float)noiseZ);
			// The push adds to the existing velocity every frame, so it builds up unless damped.
			particles[i].velocity += amp * currentTurb;
			i++;
		}
		particleSystem.SetParticles(particles, particles.Length);
	}
   
	private void doConserveMomentum() {
		ParticleSystem.Particle[] particles;
		particles = new ParticleSystem.Particle[particleSystem.particleCount];
		int count = particleSystem.GetParticles(particles);
		int i = 0;
		while (i < count)
		{
			Vector3 p = particles[i].velocity;
			// Applied once per frame: a factor of 0.95 over 60 frames leaves about 0.046 of the
			// starting velocity, while 1 leaves it unchanged.
			p = p * momentumFactor;
			particles[i].velocity = p;
			i++;
		}
		particleSystem.SetParticles(particles, particles.Length);
	}
}
