/*
 * Concrete component with an empty body over MeshToCameraViewReactorImpl.
 */
using UnityEngine;

public class MeshToCameraViewReactor : MeshToCameraViewReactorImpl, iCoreBehavior {}
