/*
 * Menu-listed component whose behavior comes entirely from ChangeAppMenuReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Change App Menu Reactor")]
public class ChangeAppMenuReactor : ChangeAppMenuReactorImpl, iCoreBehavior {}
