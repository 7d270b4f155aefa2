/*
 * Concrete component with an empty body over DestroyObjectReactorImpl.
 */
using UnityEngine;

public class DestroyObjectReactor : DestroyObjectReactorImpl, iCoreBehavior {}
