/*
 * Menu-listed component whose behavior comes entirely from EnableDisableBehaviorReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Enable Disable Behavior Reactor")]
public class EnableDisableBehaviorReactor : EnableDisableBehaviorReactorImpl, iCoreBehavior {}
