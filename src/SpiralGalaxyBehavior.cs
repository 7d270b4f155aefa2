/*
 * Concrete component with an empty body over SpiralGalaxyBehaviorImpl.
 */
using UnityEngine;

public class SpiralGalaxyBehavior : SpiralGalaxyBehaviorImpl, iCoreBehavior {}
