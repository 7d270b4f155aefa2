/*
 * Concrete component with an empty body over StopConstantRotationReactorImpl.
 */
using UnityEngine;

public class StopConstantRotationReactor : StopConstantRotationReactorImpl, iCoreBehavior {}
