/*
 * Menu-listed component whose behavior comes entirely from ResetTimerReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Reset Timer Reactor")]
public class ResetTimerReactor : ResetTimerReactorImpl, iCoreBehavior {}
