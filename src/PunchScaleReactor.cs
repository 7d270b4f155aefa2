/*
 * Menu-listed component whose behavior comes entirely from PunchScaleReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Punch Scale Reactor")]
public class PunchScaleReactor : PunchScaleReactorImpl, iCoreBehavior {}
