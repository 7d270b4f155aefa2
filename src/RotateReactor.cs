/*
 * Menu-listed component whose behavior comes entirely from RotateReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Rotate Reactor")]
public class RotateReactor : RotateReactorImpl, iCoreBehavior {}
