/*
 * Menu-listed component whose behavior comes entirely from FireTestReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Fire Test Reactor")]
public class FireTestReactor : FireTestReactorImpl, iCoreBehavior {}
