/*
 * Menu-listed component named Redirect; its behavior comes entirely from RedirectReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Redirect")]
public class Redirect : RedirectReactorImpl, iCoreBehavior {}
