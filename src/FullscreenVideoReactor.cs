/*
 * Menu-listed component whose behavior comes entirely from FullscreenVideoReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Fullscreen Video Reactor")]
public class FullscreenVideoReactor : FullscreenVideoReactorImpl, iCoreBehavior {}
