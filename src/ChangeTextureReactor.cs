/*
 * Menu-listed component whose behavior comes entirely from ChangeTextureReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Change Texture Reactor")]
public class ChangeTextureReactor : ChangeTextureReactorImpl, iCoreBehavior {}
