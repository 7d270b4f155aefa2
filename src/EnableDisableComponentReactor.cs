/*
 * Menu-listed component whose behavior comes entirely from EnableDisableComponentReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Enable Disable Component Reactor")]
public class EnableDisableComponentReactor : EnableDisableComponentReactorImpl, iCoreBehavior {}
