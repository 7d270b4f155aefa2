/*
 * Menu-listed component whose behavior comes entirely from PositionReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Position Reactor")]
public class PositionReactor : PositionReactorImpl, iCoreBehavior {}
