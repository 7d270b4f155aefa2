/*
 * Concrete component with an empty body over AnimatorControllerSetterReactorImpl.
 */
using UnityEngine;

public class AnimatorControllerSetterReactor : AnimatorControllerSetterReactorImpl, iCoreBehavior {}
