/*
 * Concrete component with an empty body over EnableDisableCollidersReactorImpl.
 */
using UnityEngine;

public class EnableDisableCollidersReactor : EnableDisableCollidersReactorImpl, iCoreBehavior {}
