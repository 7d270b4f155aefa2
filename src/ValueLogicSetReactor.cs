/*
 * Concrete component with an empty body over ValueLogicSetReactorImpl.
 */
using UnityEngine;

public class ValueLogicSetReactor : ValueLogicSetReactorImpl, iCoreBehavior {}
