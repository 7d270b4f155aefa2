/*
 * Concrete component with an empty body over SolarSystemSetupBehaviorImpl.
 */
using UnityEngine;

public class SolarSystemSetupBehavior : SolarSystemSetupBehaviorImpl, iCoreBehavior {}
