/*
 * Menu-listed component whose behavior comes entirely from TimedDelayReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Timed Delay Reactor")]
public class TimedDelayReactor : TimedDelayReactorImpl, iCoreBehavior {}
