/*
 * Concrete component with an empty body over ReparentByNameReactorImpl.
 */
using UnityEngine;

public class ReparentByNameReactor : ReparentByNameReactorImpl, iCoreBehavior {}
