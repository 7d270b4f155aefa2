/*
 * Menu-listed component whose behavior comes entirely from EnableDisableObjectReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Enable Disable Object Reactor")]
public class EnableDisableObjectReactor : EnableDisableObjectReactorImpl, iCoreBehavior {}
