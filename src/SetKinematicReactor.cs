/*
 * Concrete component with an empty body over SetKinematicReactorImpl.
 */
using UnityEngine;

public class SetKinematicReactor : SetKinematicReactorImpl, iCoreBehavior {}
