/*
 * Menu-listed component whose behavior comes entirely from VectorRotationReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Vector Rotation Reactor")]
public class VectorRotationReactor : VectorRotationReactorImpl, iCoreBehavior {}
