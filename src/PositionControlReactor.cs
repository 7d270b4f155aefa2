/*
 * Menu-listed component whose behavior comes entirely from PositionControlReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Position Control Reactor")]
public class PositionControlReactor : PositionControlReactorImpl, iCoreBehavior {}
