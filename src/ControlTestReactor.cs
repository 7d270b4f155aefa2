/*
 * Menu-listed component whose behavior comes entirely from ControlTestReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Control Test Reactor")]
public class ControlTestReactor : ControlTestReactorImpl, iCoreBehavior {}
