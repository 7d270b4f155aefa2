/*
 * Menu-listed component whose behavior comes entirely from FadeControlReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Fade Control Reactor")]
public class FadeControlReactor : FadeControlReactorImpl, iCoreBehavior {}
