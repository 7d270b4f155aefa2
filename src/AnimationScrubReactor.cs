/*
 * Menu-listed component whose behavior comes entirely from AnimationScrubReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Animation Scrub Reactor")]
public class AnimationScrubReactor : AnimationScrubReactorImpl, iCoreBehavior {}
