/*
 * Menu-listed component whose behavior comes entirely from AnimationPlayPauseReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Animation Play Pause Reactor")]
public class AnimationPlayPauseReactor : AnimationPlayPauseReactorImpl, iCoreBehavior {}
