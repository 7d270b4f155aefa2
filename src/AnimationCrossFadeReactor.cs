/*
 * Menu-listed component whose behavior comes entirely from AnimationCrossFadeReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Animation Cross Fade Reactor")]
public class AnimationCrossFadeReactor : AnimationCrossFadeReactorImpl, iCoreBehavior {}
