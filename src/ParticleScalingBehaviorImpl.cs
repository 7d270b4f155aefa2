using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// We would like the particle size to scale along with the object that is holding the particle system.
/// Note that with the current ParticleAnimator component, we can not scale over world time, the scaling is done by the distance traveled from birth to death
/// of the particle. This behavior will allow us to scaling the particle manually but over world scaling time.
/// </summary>
public abstract class ParticleScalingBehaviorImpl : BehaviorBase
{
	public enum Axis
	{
		X,
		Y,
		Z
	}

	private const string NO_AXIS_SELECTED_WARNING = "No axis selected, defaulting ratio to 1.0";
	private const string PARTICLE_SIZE_ZERO_WARNING = "size of particle is 0";
	/// <summary>
	/// This is the lower bound on the scaling factor, so one update can never shrink particles
	/// below 1% of their size.
	/// </summary>
	private const float MIN_SIZE = 0.01f;

	/// <summary>
	/// Target object which will be using to scale
	/// </summary>
	public GameObject targetObject;

	/// <summary>
	/// Previous local scale of target object
	/// </summary>
	private Vector3 previousLocalScale = Vector3.zero;

	/// <summary>
	/// List of particle systems to scale
	/// </summary>
	public List<ParticleSystem> listParticleSystem;

	/// <summary>
	/// Axis to manipulate
	/// </summary>
	public Axis axis;

	protected ParticleScalingBehaviorImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		if (targetObject != null)
		{
			previousLocalScale = targetObject.transform.localScale;
		}
	}

	/// <summary>
	/// Calculates the ratio to vary the particles size.
	/// </summary>
	/// <returns>The ratio.</returns>
	private float CalculateRatio()
	{
		// The ratio is the scale change since the last update on the chosen axis: a scale going
		// from 2 to 3 gives 1.5. A previous scale of zero gives 1.
		float ratio = 1.0f;

		switch (axis)
		{
			case Axis.X:
				if (previousLocalScale.x != 0)
				{
					ratio = targetObject.transform.localScale.x / previousLocalScale.x;
				}
				break;
			case Axis.Y:
				if (previousLocalScale.y != 0)
				{
					ratio = targetObject.transform.localScale.y / previousLocalScale.y;
				}
				break;
			case Axis.Z:
				if (previousLocalScale.z != 0)
				{
					ratio = targetObject.transform.localScale.z / previousLocalScale.z;
				}
				break;
			default:
				Debug.LogWarning(NO_AXIS_SELECTED_WARNING);
				break;
		}

		return ratio;
	}

	/// <summary>
	/// Updates the behavior.
	/// </summary>
	public override void UpdateBehavior()
	{
		base.UpdateBehavior();

		// The work happens only on frames where the target's scale has changed, so particle sizes
		// build up multiplicatively with each change.
		if (targetObject != null && previousLocalScale != targetObject.transform.localScale)
		{
			float ratio = this.CalculateRatio();

			if (listParticleSystem != null)
			{
				foreach (ParticleSystem particleSystem in listParticleSystem)
				{
					if (particleSystem != null)
					{
						// The absolute value is used so that a mirrored scale does not make sizes
						// negative.
						float finalRatio = System.Math.Abs(ratio);
						if (finalRatio < MIN_SIZE)
						{
							finalRatio = MIN_SIZE;
						}

						if (particleSystem.particleEmitter != null)
						{
							// The legacy emitter's size range is scaled by the same factor as
							// startSize.
							particleSystem.particleEmitter.maxSize = particleSystem.particleEmitter.maxSize * finalRatio;
							particleSystem.particleEmitter.minSize = particleSystem.particleEmitter.minSize * finalRatio;
						}

						particleSystem.startSize = particleSystem.startSize * finalRatio;

						// A start size of zero stays zero under any multiplication, so scaling can
						// no longer recover it.
						if (particleSystem.startSize == 0)
						{
							Debug.LogWarning(PARTICLE_SIZE_ZERO_WARNING);
						}
					}
				}
			}

			// The baseline is updated so that the next ratio measures only new changes.
			previousLocalScale = targetObject.transform.localScale;
		}
	}
}
