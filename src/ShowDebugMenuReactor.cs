/*
 * Concrete component with an empty body over ShowDebugMenuReactorImpl.
 */
using UnityEngine;

public class ShowDebugMenuReactor : ShowDebugMenuReactorImpl, iCoreBehavior {}
