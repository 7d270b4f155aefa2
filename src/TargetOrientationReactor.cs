/*
 * Concrete component with an empty body over TargetOrientationReactorImpl.
 */
using UnityEngine;

public class TargetOrientationReactor : TargetOrientationReactorImpl, iCoreBehavior {}
