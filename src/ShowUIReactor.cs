/*
 * Menu-listed component whose behavior comes entirely from ShowUIReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Show UI Reactor")]
public class ShowUIReactor : ShowUIReactorImpl, iCoreBehavior {}
