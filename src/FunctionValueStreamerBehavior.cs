/*
 * Concrete component with an empty body over FunctionValueStreamerBehaviorImpl.
 */
using UnityEngine;

public class FunctionValueStreamerBehavior : FunctionValueStreamerBehaviorImpl, iCoreBehavior {}
