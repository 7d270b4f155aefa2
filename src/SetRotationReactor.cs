/*
 * Concrete component with an empty body over SetRotationReactorImpl.
 */
using UnityEngine;

public class SetRotationReactor : SetRotationReactorImpl, iCoreBehavior {}
