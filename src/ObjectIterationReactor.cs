/*
 * Concrete component with an empty body over ObjectIterationReactorImpl.
 */
using UnityEngine;

public class ObjectIterationReactor : ObjectIterationReactorImpl, iCoreBehavior {}
