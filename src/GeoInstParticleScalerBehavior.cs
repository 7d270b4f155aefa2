/*
 * Concrete component with an empty body over GeoInstParticleScalerBehaviorImpl.
 */
using UnityEngine;

public class GeoInstParticleScalerBehavior : GeoInstParticleScalerBehaviorImpl, iCoreBehavior {}
