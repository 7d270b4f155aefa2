/*
 * Menu-listed component whose behavior comes entirely from ScaleReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Scale Reactor")]
public class ScaleReactor : ScaleReactorImpl, iCoreBehavior {}
