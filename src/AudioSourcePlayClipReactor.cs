/*
 * Menu-listed component whose behavior comes entirely from AudioSourcePlayClipReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Audio Source Play Clip Reactor")]
public class AudioSourcePlayClipReactor : AudioSourcePlayClipReactorImpl, iCoreBehavior {}
