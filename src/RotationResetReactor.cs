/*
 * Concrete component with an empty body over RotationResetReactorImpl.
 */
using UnityEngine;

public class RotationResetReactor : RotationResetReactorImpl, iCoreBehavior {}
