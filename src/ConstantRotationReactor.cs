/*
 * Concrete component with an empty body over ConstantRotationReactorImpl.
 */
using UnityEngine;

public class ConstantRotationReactor : ConstantRotationReactorImpl, iCoreBehavior {}
