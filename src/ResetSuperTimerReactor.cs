/*
 * Concrete component with an empty body over ResetSuperTimerReactorImpl.
 */
using UnityEngine;

public class ResetSuperTimerReactor : ResetSuperTimerReactorImpl, iCoreBehavior {}
