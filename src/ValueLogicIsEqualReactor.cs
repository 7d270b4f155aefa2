/*
 * Concrete component with an empty body over ValueLogicIsEqualReactorImpl.
 */
using UnityEngine;

public class ValueLogicIsEqualReactor : ValueLogicIsEqualReactorImpl, iCoreBehavior {}
