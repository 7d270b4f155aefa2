/*
 * Concrete component with an empty body over AnimatorReactorImpl.
 */
using UnityEngine;

public class AnimatorReactor : AnimatorReactorImpl, iCoreBehavior {}
