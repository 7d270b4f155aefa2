/*
 * Menu-listed component whose behavior comes entirely from AnimationReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Animation Reactor")]
public class AnimationReactor : AnimationReactorImpl, iCoreBehavior {}
