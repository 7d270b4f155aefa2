/*
 * Concrete component with an empty body over ReparentReactorImpl.
 */
using UnityEngine;

public class ReparentReactor : ReparentReactorImpl, iCoreBehavior {}
