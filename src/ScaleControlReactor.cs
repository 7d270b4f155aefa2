/*
 * Menu-listed component whose behavior comes entirely from ScaleControlReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Scale Control Reactor")]
public class ScaleControlReactor : ScaleControlReactorImpl, iCoreBehavior {}
