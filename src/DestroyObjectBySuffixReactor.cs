/*
 * Concrete component with an empty body over DestroyObjectBySuffixReactorImpl.
 */
using UnityEngine;

public class DestroyObjectBySuffixReactor : DestroyObjectBySuffixReactorImpl, iCoreBehavior {}
