/*
 * Concrete component with an empty body over VectorControlTestReactorImpl.
 */
using UnityEngine;

public class VectorControlTestReactor : VectorControlTestReactorImpl, iCoreBehavior {}
