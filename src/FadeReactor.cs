/*
 * Menu-listed component whose behavior comes entirely from FadeReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Fade Reactor")]
public class FadeReactor : FadeReactorImpl, iCoreBehavior {}
