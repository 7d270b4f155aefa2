/*
 * Menu-listed component whose behavior comes entirely from ParticleScalingBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Particle Scaling Behavior")]
public class ParticleScalingBehavior : ParticleScalingBehaviorImpl, iCoreBehavior {}
