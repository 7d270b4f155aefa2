/*
 * Concrete component with an empty body over DebugReactorImpl.
 */
using UnityEngine;

public class DebugReactor : DebugReactorImpl, iCoreBehavior {}
