/*
 * Menu-listed component whose behavior comes entirely from ChangeMaterialReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Change Material Reactor")]
public class ChangeMaterialReactor : ChangeMaterialReactorImpl, iCoreBehavior {}
