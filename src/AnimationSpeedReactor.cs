/*
 * Menu-listed component whose behavior comes entirely from AnimationSpeedReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Animation Speed Reactor")]
public class AnimationSpeedReactor : AnimationSpeedReactorImpl, iCoreBehavior {}
