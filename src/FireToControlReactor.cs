/*
 * Menu-listed component whose behavior comes entirely from FireToControlReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Fire To Control Reactor")]
public class FireToControlReactor : FireToControlReactorImpl, iCoreBehavior {}
