/*
 * Menu-listed component whose behavior comes entirely from AudioSourcePlayPauseReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Audio Source Play Pause Reactor")]
public class AudioSourcePlayPauseReactor : AudioSourcePlayPauseReactorImpl, iCoreBehavior {}
